/*
 * A draggable puzzle piece built from a CSV mask of cells, which the player picks up from a fixed
 * spot on the field and drops onto the shared box grid held by the BoxModel singleton.
 * ControlBlockInit must run first: it places the piece, loads its mask and spawns one child cell
 * per "1" entry. Touch down, drag and up calls move it through the Status flags, and while
 * dragging, Update reads each child cell's collision result into massStatus and swaps the sprite
 * to match. On release the piece snaps into the box and marks its covered cells 1 in BoxFieldData,
 * or tweens back to its spawn point; picking it up again sets those cells back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class BlockObject : MonoBehaviour
{
    /// <summary>
    /// Flags so states can combine, e.g. Touch | Field while dragging; code tests them both with
    /// HasFlag and with whole-value equality.
    /// </summary>
    [Flags]
    public enum Status
    {
        Field = 1 << 0,
        Touch = 1 << 1,
        Inbox = 1 << 2,
        InboxOverlap = 1 << 3,
        InboxNoOverlap = 1 << 4,
        AutoMove = 1 << 5,
    }
    
    private List<BlockMassObject> massObjects = new List<BlockMassObject>();
    /// <summary>
    /// Cell spacing in world units, the same 0.56 as BoxModel.MassSize, so block cells line up with
    /// box cells.
    /// </summary>
    private readonly Vector2 massSize = new Vector2(0.56f, 0.56f);
    public Status currentStatus = Status.Field;
    /// <summary>
    /// Position where the piece last came to rest; IsDrag measures drag distance from it.
    /// </summary>
    private Vector3 inBoxPosition;
    private Vector3 fieldPosition;
    private readonly Vector3 fieldScale = new Vector3(0.56f, 0.56f);
    private readonly Vector3 tapScale = new Vector3(0.8f, 0.8f);
    
    /// <summary>
    /// マスの情報
    /// </summary>
    private List<string[]> maskDatas;
    /// <summary>
    /// マスの状態(TouchInboxだったら色かえる)
    /// </summary>
    private MassStatus massStatus;
    
    /// <summary>
    /// ブロック番号
    /// </summary>
    private int blockNum;
    
    /// <summary>
    /// 触れた時のz軸を覚えて触れ終わったら戻すだけの変数
    /// </summary>
    private float basePositionZ;

    /// <summary>
    /// Set on touch down and cleared on release or once the piece has moved far enough; while set,
    /// Update skips the status checks.
    /// </summary>
    private bool isTouchDown;

    /// <summary>
    /// ブロックの生成位置
    /// </summary>
    /// <param name="num"></param>
    public void ControlBlockInit(int num, int blockNum)
    {
        // blockNum picks the CSV mask and the sprite file names.
        this.blockNum = blockNum;
        var createPos = transform.position;
        // num selects one of 16 preset spawn slots, grouped by the existing size labels; any other
        // value keeps the current transform position.
        switch (num)
        {
            //大
            case 0:
                createPos = new Vector3(-2.0f, -1.5f, 1f);
                break;
            case 1:
                createPos = new Vector3(-0.8f, -1.8f, 1f);
                break;
            case 2:
                createPos = new Vector3(-1.7f, -2.43f, 1f);
                break;
            case 3:
                createPos = new Vector3(-0.5f, -2.63f, 1f);
                break;
            //中
            case 4:
                createPos = new Vector3(0.6f, -1.4f, 1f);
                break;
            case 5:
                createPos = new Vector3(1.8f, -1.6f, 1f);
                break;
            case 6:
                createPos = new Vector3(0.9f, -2.13f, 1f);
                break;
            case 7:
                createPos = new Vector3(2.1f, -2.43f, 1f);
                break;
            //小
            case 8:
                createPos = new Vector3(-2.0f, -3.07f, 1f);
                break;
            case 9:
                createPos = new Vector3(-0.8f, -3.17f, 1f);
                break;
            case 10:
                createPos = new Vector3(-2.1f, -3.50f, 1f);
                break;
            case 11:
                createPos = new Vector3(-0.9f, -3.60f, 1f);
                break;
            case 12:
                createPos = new Vector3(0.7f, -3.07f, 1f);
                break;
            case 13:
                createPos = new Vector3(1.9f, -3.27f, 1f);
                break;
            case 14:
                createPos = new Vector3(0.6f, -3.40f, 1f);
                break;
            case 15:
                createPos = new Vector3(1.8f, -3.50f, 1f);
                break;
        }
        transform.position = createPos;
        // Both remembered positions start at the spawn point, so BackField returns here and IsDrag
        // measures from here until the piece is placed.
        fieldPosition = transform.position;
        inBoxPosition = transform.position;

        // Each mask row becomes a string array, and only entries equal to "1" become solid cells.
        var csv = Resources.Load("csv/" + blockNum + "_data") as TextAsset;
        maskDatas = new List<string[]>(Utility.CsvBlockRead(csv.text));
                
        //ローカル座標
        var blockMassObject = Resources.Load("Prefabs/BlockMassObject") as GameObject;
        // Cells are laid out from the mask's top-left, x to the right and y downward, centred on
        // the transform; e.g. a 3-wide, 2-tall mask at the origin starts at (-0.56, 0.28).
        var startPosition = GetLeftTopMassPos();
        for (var y = 0; y < maskDatas.Count; y++)
        {
            for (var x = 0; x < maskDatas[y].Length; x++)
            {
                if (maskDatas[y][x] != "1") continue;
                var massObject = Instantiate(blockMassObject, new Vector3(startPosition.x + massSize.x * x, startPosition.y - massSize.y * y), Quaternion.identity, gameObject.transform);
                massObjects.Add(massObject.GetComponent<BlockMassObject>());
                // Each cell gets its grid index and the full mask size.
                massObject.GetComponent<BlockMassObject>().SetBlockInfo(new Vector2(x, y), new Vector2(maskDatas[y].Length, maskDatas.Count));
            }
        }

        // This is the mask's bounding area (rows times first-row length), not the count of solid
        // cells; 1x1 and 2x2 masks get z 0.90 or 0.95 instead of 1.
        var maskCount = maskDatas.Count * maskDatas[0].Length;
        if (maskCount == 1)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.90f);
        }else if (maskCount == 4)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.95f);
        }

        // Kept so a failed drop can restore this depth after dragging at z 0.5.
        basePositionZ = transform.position.z;
        transform.localScale = fieldScale;
    }

    public void OnTouchDown()
    {
        isTouchDown = true;
        // A piece in the middle of a tween carries only AutoMove, so it ignores touches until the
        // tween finishes.
        if (!currentStatus.HasFlag(Status.Field) && !currentStatus.HasFlag(Status.InboxNoOverlap) && currentStatus.HasFlag(Status.AutoMove)) return;

        transform.DOScale(tapScale, 0.1f);
        currentStatus |= Status.Touch;
        // Picking up a placed piece frees the box cells it covered, and the None status restores
        // the normal sprite.
        ReleaseBoxMassData();
        massStatus = MassStatus.None;
        ChangeSprite();
    }

    public void OnTouchDrag(int touchCount)
    {
        // Acts only after a successful OnTouchDown; the status is rebuilt on each call as Touch |
        // Field plus a flag mirroring the massStatus from the last Update.
        if(!currentStatus.HasFlag(Status.Touch)) return;
        currentStatus = Status.Touch;
        currentStatus |= Status.Field;
        switch (massStatus)
        {
            case MassStatus.None:
            case MassStatus.Inbox:
                currentStatus |= Status.Field;
                break;
            case MassStatus.TouchInbox:
                currentStatus |= Status.InboxNoOverlap;
                break;
            case MassStatus.Overlap:
                currentStatus |= Status.InboxOverlap;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        var dragPosition = Input.mousePosition;
        var position = Camera.main.ScreenToWorldPoint(new Vector3(dragPosition.x, dragPosition.y));
        // The piece is held above the finger by half its height plus 0.3; e.g. a 3-row mask sits 3
        // x 0.56 / 2 + 0.3 = 1.14 units up.
        position.y = position.y + maskDatas.Count * massSize.y / 2f + 0.3f;
        position.z = 0.5f;
        transform.position = position;
    }

    public void OnTouchUp()
    {
        if(!currentStatus.HasFlag(Status.Touch)) return;
        // Placing needs both the last Update's TouchInbox result and a fresh grid check; otherwise
        // the piece gets its depth back and tweens home.
        if (massStatus == MassStatus.TouchInbox && IsMoveInBox())
        {
            MoveInBox();
            // Runs right after the tween is started, reading each cell's MainOtherCol as it is at
            // this moment.
            SetBoxMassData();

            currentStatus = Status.InboxNoOverlap;
            inBoxPosition = transform.position;
            isTouchDown = false;
        }
        else
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, basePositionZ);
            currentStatus = Status.Field;
            isTouchDown = false;
            
            BackField();
        }
    }

    private void Update()
    {
        // While a touch is pending, checks wait until the piece passes IsDrag's threshold; with no
        // touch pending, they run every frame.
        if (!IsDrag()) return;
        CheckMassStatus();
        ChangeSprite();
    }
    
    private void CheckMassStatus()
    {
        // A piece settled in the box keeps its state.
        if (currentStatus == Status.InboxNoOverlap) return;
        // The first cell whose status is Overlap or None sets massStatus to that value and ends
        // the check.
        foreach (var massObject in massObjects)
        {
            switch (massObject.Status)
            {
                case MassStatus.Overlap:
                    massStatus = MassStatus.Overlap;
                    return;
                case MassStatus.None:
                    massStatus = MassStatus.None;
                    return;
            }
        }

        // Two cells mapping to the same box cell also count as None, so only a one-to-one fit
        // gives TouchInbox.
        for (var i = 0; i < massObjects.Count - 1; i++)
        {
            for (var j = i + 1; j < massObjects.Count; j++)
            {
                if (massObjects[i].ColMassPos != massObjects[j].ColMassPos) continue;
                massStatus = MassStatus.None;
                return;
            }
        }
        massStatus = MassStatus.TouchInbox;
    }

    private void ChangeSprite()
    {
        // e.g. blockNum 3 in TouchInbox loads block_set/3_imageset; any unlisted status throws.
        switch (massStatus)
        {
            case MassStatus.None:
            case MassStatus.Inbox:
                gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("block/" + blockNum + "_image");
                break;
            case MassStatus.TouchInbox:
                gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("block_set/" + blockNum + "_imageset");
                break;
            case MassStatus.Overlap:
                gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("block_overlap/" + blockNum + "_image_overlap");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    //衝突するはずのマス変数x,yにおいて三つのどれかが負なら入らない
    //自分のマスのm×nにおいて　ステージのマスのk×l = 1なら入らない
    private bool IsMoveInBox()
    {
        // ColMassPos is the box cell each block cell maps to; a negative minimum means part of the
        // piece is past the left or top edge.
        var minX = massObjects.Min(obj => obj.ColMassPos.x);
        var minY = massObjects.Min(obj => obj.ColMassPos.y);
        if (minX < 0 || minY < 0) return false;

        foreach (var massObject in massObjects)
        {
            // The first dimension is x (columns) and the second y (rows); a cell past the grid or
            // on a cell already marked 1 blocks placement.
            if (massObject.ColMassPos.x >= SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData.GetLength(0) ||
                massObject.ColMassPos.y >= SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData.GetLength(1)) return false;

            if (SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData[(int)massObject.ColMassPos.x, (int)massObject.ColMassPos.y] == 1)
                return false;
        }

        return true;
    }

    private void MoveInBox()
    {
        var boxStartPos = SingletonMonoBehaviour<BoxModel>.Instance.GetLeftTopMassPos();
        // The target is the box's top-left cell centre, plus the offset to the mask centre, plus
        // the offset of the piece's top-left box cell; e.g. a 2x2 mask with minimum (1,2) adds
        // (0.28, -0.28) and (0.56, -1.12).
        var maskAdjustmentVector = new Vector3(massSize.x * (maskDatas[0].Length - 1) / 2f, massSize.y * -(maskDatas.Count - 1) / 2f);
        var minX = massObjects.Min(obj => obj.ColMassPos.x);
        var minY = massObjects.Min(obj => obj.ColMassPos.y);
        var moveAdjustmentVector = new Vector3(massSize.x * minX, -massSize.y * minY);
        // The 0.001 s duration makes it a near-instant snap; status is AutoMove until it
        // completes, then InboxNoOverlap at z 1 with sound and vibration.
        transform.DOMove(boxStartPos + maskAdjustmentVector + moveAdjustmentVector, 0.001f).OnStart(() =>
        {
            currentStatus = Status.AutoMove;
        }).OnComplete(() =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.PUT_SE_KEY);
            transform.position = new Vector3(transform.position.x, transform.position.y, 1);
            currentStatus = Status.InboxNoOverlap;
            Vibration.MiddleVibration();
        });
        // SetInBox is called on every cell now, not when the tween completes.
        foreach (var massObject in massObjects)
        {
            massObject.SetInBox();
        }
    }

    private void SetBoxMassData()
    {
        foreach (var massObject in massObjects)
        {
            // Cells without a MainOtherCol are skipped; the rest mark their BoxMassObject's
            // MassPos as filled.
            if (massObject.MainOtherCol == null) continue;
            var pos = massObject.MainOtherCol.GetComponent<BoxMassObject>().MassPos;
            SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData[(int)pos.x, (int)pos.y] = 1;
        }
    }

    private void ReleaseBoxMassData()
    {
        foreach (var massObject in massObjects)
        {
            // Mirrors SetBoxMassData, writing 0 and calling ReleaseInBox on each covered cell.
            if (massObject.MainOtherCol == null) continue;
            var pos = massObject.MainOtherCol.GetComponent<BoxMassObject>().MassPos;
            SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData[(int)pos.x, (int)pos.y] = 0;
            massObject.ReleaseInBox();
        }
    }

    private void BackField()
    {
        // Returns to spawn scale and position over 0.2 s; the AutoMove status during the tween
        // makes OnTouchDown ignore touches.
        transform.DOScale(fieldScale, 0.1f);
        transform.DOMove(fieldPosition, 0.2f).OnStart(() =>
        {
            currentStatus = Status.AutoMove;
        }).OnComplete(() =>
        {
            currentStatus = Status.Field;
        });
    }

    private Vector3 GetLeftTopMassPos()
    {
        var verticalMaskCount = maskDatas.Count;
        var horizontalMaskCount = maskDatas[0].Length;
        var initPos = transform.position;
        return new Vector3(initPos.x - (massSize.x / 2f * (horizontalMaskCount - 1)), initPos.y + (massSize.y / 2f * (verticalMaskCount - 1)));
    }

    private bool IsDrag()
    {
        // With no touch pending, dragging is treated as active.
        if (!isTouchDown) return true;
        var diffPos = inBoxPosition - transform.position;
        // Manhattan distance from inBoxPosition; e.g. a move of (0.5, 0.3) gives 0.8, past 0.75,
        // so the flag clears and later frames skip this test.
        var dragDiff = Mathf.Abs(diffPos.x) + Mathf.Abs(diffPos.y);
        if (dragDiff > 0.75f)
        {
            isTouchDown = false;
            return true;
        }
        return false;
    }
}
