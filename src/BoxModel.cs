/*
 * Singleton holding the box's occupancy grid. BoxInit sizes BoxFieldData by level, and Start then
 * zeroes it, sets the box sprite and spawns one cell object per entry. Pieces write 1 and 0 into
 * the grid, and IsBoxFilled reports completion when no 0 remains.
 */
using UnityEngine;

public class BoxModel : SingletonMonoBehaviour<BoxModel>
{
    /// <summary>
    /// その一箱のマスの状態がどうなってるのか監視するやつ
    /// </summary>
    public int[,] BoxFieldData;
    private Level level;
    [SerializeField]
    private SpriteRenderer boxSprite;
    public readonly Vector2 MassSize = new Vector2(0.56f, 0.56f);

    public void BoxInit(int levelNum)
    {
        // Dimensions are [columns, rows], so hard gives 6 wide by 5 tall.
        level = (Level)levelNum;
        switch (level)
        {
            case Level.easy:
                BoxFieldData = new int[5,4];
                break;
            case Level.normal:
                BoxFieldData = new int[5,5];
                break;
            case Level.hard:
                BoxFieldData = new int[6,5];
                break;
            case Level.super:
                BoxFieldData = new int[6,6];
                break;
            case Level.special:
                BoxFieldData = new int[7,6];
                break;
            case Level.god:
                BoxFieldData = new int[8,6];
                break;
            case Level.ultimate:
                BoxFieldData = new int[8,6];
                break;
        }
    }

    /// <summary>
    /// 全てのマスの状態をチェックし、埋まったらtrueにする
    /// </summary>
    /// <returns></returns>
    public bool IsBoxFilled()
    {
        // Rows form the outer loop, and the check returns false at the first empty cell.
        for (var y = 0; y < BoxFieldData.GetLength(1); y++)
        {
            for (var x = 0; x < BoxFieldData.GetLength(0); x++)
            {
                if (BoxFieldData[x,y] == 0) return false;
            }
        }
        return true;
    }

    private void Start()
    {
        // Start reads BoxFieldData, so BoxInit must run before it.
        boxSprite.sprite = Resources.Load<Sprite>(GetBoxSpritePath());
        var boxMassObject = Resources.Load("Prefabs/BoxMassObject") as GameObject;
        var startPosition = GetLeftTopMassPos();
        for (var y = 0; y < BoxFieldData.GetLength(1); y++)
        {
            for (var x = 0; x < BoxFieldData.GetLength(0); x++)
            {
                BoxFieldData[x, y] = 0;
                var massObject = Instantiate(boxMassObject, new Vector3(startPosition.x + MassSize.x * x, startPosition.y - MassSize.y * y), Quaternion.identity, gameObject.transform);
                massObject.GetComponent<BoxMassObject>().MassPos = new Vector2(x,y);
            }
        }
    }

    private string GetBoxSpritePath()
    {
        var path = new[]{"box_easy", "box_normal", "box_hard", "box_super", "box_special", "box_god", "box_god"};
        // Indexed by the level's integer value.
        return "Textures/game/" + path[(int)level];
    }

    public Vector3 GetLeftTopMassPos()
    {
        // Same centring as BlockObject's version plus a small fixed offset; an easy 5x4 box at the
        // origin gives (-1.17, 0.875).
        var offset = new Vector3(-0.05f, 0.035f);
        var verticalMassNum = BoxFieldData.GetLength(1);
        var horizontalMassNum = BoxFieldData.GetLength(0);
        var initPos = transform.position;
        return new Vector3(initPos.x - (MassSize.x / 2f * (horizontalMassNum - 1)), initPos.y + (MassSize.y / 2f * (verticalMassNum - 1))) + offset;
    }
}
