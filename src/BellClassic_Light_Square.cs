/*
 * Moves bulb lights along a square path as a BulbMovePoints subclass. The number of points is the
 * width plus the height of the square. Normal action lights a run from a random start, and hit
 * mode alternates lighting half the bulbs from index 0 and from index 1. CheckNormal wraps the
 * next index and sets the step direction from the orientation flags. Each next position moves
 * MoveStartPoint one step and adds a start offset.
 */
using UnityEngine;

public class BellClassic_Light_Square : BulbMovePoints
{
    Vector2 Square_StartOffset;

    [SerializeField]
    private Vector2 Square_Size;

    [SerializeField]
    private bool IsHorizontal;
    [SerializeField]
    private bool IsVertical;

    private bool StartIndex = false;

    //------------------------------------------------------
    protected override void InitBulbLights()
    {
        base.InitBulbLights();
        // For example, a size of (4, 3) gives 7 points.
        MaxPointCount = (int)(Square_Size.x + Square_Size.y);
    }

    //-----------------------
    public override void NormalAction()
    {
        base.NormalAction();
        // The integer Random.Range excludes its upper bound, so the start is from 0 to Count-2.
        int pos = Random.Range(0, BulbsAllPosition.Count - 1);
        ContinueLighting(pos, NormalAction_LightingCount, NormalAction_LightingCountinueCount, NormalAction_BulbDuration);
    }

    //-----------------------
    protected override void UpdateHit()
    {
        bool temp = true;

        TwinkleTimeTick += Time.deltaTime;
        if (TwinkleTimeTick > TwinkleSpeed)
        {
            int pos = 0;
            if (StartIndex) { pos = 1; }
            // Lights half the bulbs starting from 0 or 1, then XOR with true flips the starting
            // side for the next twinkle.
            ContinueLighting(pos, (int)(BulbsAllPosition.Count * 0.5f), 0, TwinkleDuration);
            StartIndex = StartIndex ^ temp;

            TwinkleTimeTick = 0;
        }
    }
    //--------------------
    protected override void CheckNormal()
    {
        // Wraps both ways: -1 becomes MaxPointCount-1 and MaxPointCount becomes 0.
        if (NextBulbPostionIndex <= -1)
        {
            NextBulbPostionIndex = MaxPointCount - 1;
        }
        else if (NextBulbPostionIndex == MaxPointCount)
        {
            NextBulbPostionIndex = 0;
        }

        // Only IsHorizontal is read. Horizontal steps go to +x when Direction is true, and
        // vertical steps go to -y when Direction is true.
        if (IsHorizontal)
        {
            if (Direction)
            {
                RotationNormal = new Vector2(1, 0);
            }
            else
            {
                RotationNormal = new Vector2(-1, 0);
            }
        }
        else
        {
            if (Direction)
            {
                RotationNormal = new Vector2(0, -1);
            }
            else
            {
                RotationNormal = new Vector2(0, +1);
            }
        }
    }

    //----------------------------
    protected override Vector3 GetNextBulbPostion ()
	{
        // Moves MoveStartPoint itself, so each call builds on the last position; z is forced to 0.
        MoveStartPoint.position = new Vector3(MoveStartPoint.position.x + RotationNormal.x * BulbDist.x, MoveStartPoint.position.y + RotationNormal.y * BulbDist.y, 0);
        Vector3 tempPos = MoveStartPoint.position + new Vector3(Square_StartOffset.x, Square_StartOffset.y, 0); 
		return tempPos;
	}
}
