/*
 * Tracks which box cell one cell of a block lies over. Trigger events collect BoxMass colliders
 * into otherCols, keeping only those where the block, counted from this cell to its bottom-right
 * cell, stays inside the BoxModel field. MainOtherCol is the chosen candidate, and ColMassPos and
 * Status copy its data. Update re-chooses among several candidates. SetBlockInfo must run before
 * triggers fire, and SetInBox freezes tracking until ReleaseInBox resets everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockMassObject : MonoBehaviour {
    private readonly List<Collider2D> otherCols = new List<Collider2D>();

    private int colCount;
    private Vector2 blockRightBottomDiffPos;
    private bool isInBox;
    /// <summary>
    /// 箱に隣接するマスが存在できるか
    /// </summary>
    public MassStatus Status { get; private set; }
    public Vector2 ColMassPos { get; private set; }
    /// <summary>
    /// 最も距離が近いマス
    /// </summary>
    public Collider2D MainOtherCol { get; private set; }

    /// <summary>
    /// ブロックのマスの位置
    /// </summary>
    private Vector2 BlockMassPos { get; set; }

    public void SetBlockInfo(Vector2 blockMassPos, Vector2 blockSize) {
        BlockMassPos = blockMassPos;
        // Distance from this cell to the block's last cell; e.g. blockSize (3,2) and cell (1,0)
        // give (1,1).
        blockRightBottomDiffPos = blockSize - BlockMassPos - Vector2.one;
    }

    public void SetInBox() {
        isInBox = true;
    }

    public void ReleaseInBox() {
        MainOtherCol = null;
        otherCols.Clear();
        isInBox = false;
        colCount = 0;
        Status = MassStatus.None;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        // With a field 5 wide and offset x of 1, box cells up to x = 3 pass, since 3 + 1 <= 4.
        if (!other.CompareTag("BoxMass") || !IsContainRightBottomPos(other) || isInBox) {
            return;
        }

        ++colCount;

        if (MainOtherCol == null) {
            var boxMassObj = other.GetComponent<BoxMassObject>();
            MainOtherCol = other;
            ColMassPos = boxMassObj.MassPos;
            Status = boxMassObj.IsOverlap() ? MassStatus.Overlap : MassStatus.Single;
        }

        otherCols.Add(other);
    }

    private bool IsContainRightBottomPos(Component other) {
        Vector2 boxMassPos = other.GetComponent<BoxMassObject>().MassPos;

        return boxMassPos.x + blockRightBottomDiffPos.x <= SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData.GetLength(0) - 1 &&
               boxMassPos.y + blockRightBottomDiffPos.y <= SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData.GetLength(1) - 1;
    }

    private void OnTriggerExit2D(Collider2D other) {
        if (!other.CompareTag("BoxMass") || !IsContainRightBottomPos(other) || otherCols == null || isInBox || !otherCols.Contains(other)) {
            return;
        }

        otherCols.Remove(other);

        // The clamp keeps the count from going negative, and Status drops to None once no
        // candidate remains.
        if (--colCount <= 0) {
            colCount = 0;
            Status = MassStatus.None;
        }

        if (other != MainOtherCol) {
            return;
        }

        MainOtherCol = null;
        // (-1,-1) marks that no box cell is currently chosen.
        ColMassPos = new Vector2(-1, -1);

        if (otherCols.Count == 0) {
            return;
        }

        // Falls back to the earliest remaining candidate and refreshes its position and overlap
        // status.
        MainOtherCol = otherCols[0];
        var boxMassObj = MainOtherCol.GetComponent<BoxMassObject>();
        ColMassPos = boxMassObj.MassPos;
        Status = boxMassObj.IsOverlap() ? MassStatus.Overlap : MassStatus.Single;
    }

    private void Update() {
        // A choice is only needed with two or more candidates, and placed cells stay fixed.
        if (otherCols.Count <= 1 || isInBox) {
            return;
        }

        var mainDis = MainOtherCol.Distance(GetComponent<Collider2D>());

        foreach (Collider2D col in otherCols) {
            var colDis = col.Distance(GetComponent<Collider2D>());
            // Overlapping colliders report a negative distance, so a larger absolute value means
            // deeper overlap. The first candidate deeper than the current one replaces it.
            if (!(Mathf.Abs(mainDis.distance) < Mathf.Abs(colDis.distance))) {
                continue;
            }

            var boxMassObj = col.GetComponent<BoxMassObject>();
            MainOtherCol = col;
            ColMassPos = boxMassObj.MassPos;
            Status = boxMassObj.IsOverlap() ? MassStatus.Overlap : MassStatus.Single;
            break;
        }
    }
}
