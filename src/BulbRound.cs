/*
 * Places bulbs on a circle by rotating the parent of MoveStartPoint one BulbDist.x-th of a turn
 * per step and recording the point's world position. Normal mode lights the current point together
 * with the one half a turn away. Hit mode twinkles alternate points.
 */
using UnityEngine;

public class BulbRound : BulbMovePoints
{
	bool HitAction_Flag;

	protected override void InitBulbLights()
	{
		base.InitBulbLights();
		// Here BulbDist.x is the number of points around the circle.
		MaxPointCount = (int)BulbDist.x;
	}

	public override void NormalAction()
	{
		base.NormalAction();

		UpdateNextBulbPositionDirection();

		MakeSlotBulb(BulbsAllPosition[NextBulbPostionIndex] , NormalAction_BulbDuration );

		// Example: with 12 points and index 9, 9 + 6 = 15 wraps to 3, the opposite point.
		int index = NextBulbPostionIndex + ((int)(MaxPointCount * 0.5f));

		if(index >= MaxPointCount	)
		{
			index -= MaxPointCount;
		}
		Vector3 oppentePostion = BulbsAllPosition[index];

		MakeSlotBulb(oppentePostion , NormalAction_BulbDuration );
	}

	protected override void UpdateHit()
	{
		bool tempBool = true;
		TwinkleTimeTick += Time.deltaTime;
		
		if(TwinkleTimeTick > TwinkleSpeed)
		{
			
			int startIndex = 0;
			if(HitAction_Flag)
			{
				startIndex = 1;
			}
			
			// Half the count as heads with no continuation lights every second point. Example:
			// with 12 points that is 0, 2 up to 10, or 1, 3 up to 11, depending on the flag.
			ContinueLighting(startIndex ,(int)( BulbsAllPosition.Count * 0.5f ) , 0 , TwinkleDuration);

			// Flips between even and odd starts on each twinkle.
			HitAction_Flag ^= tempBool;
		
			
			TwinkleTimeTick = 0;
		}
	}

	protected override void CheckNormal()
	{
		// Each step, including those taken in NormalAction, turns the parent further, so
		// MoveStartPoint keeps circling.
		MoveStartPoint.parent.eulerAngles += new Vector3(0, 0, (360 / BulbDist.x));

		if (NextBulbPostionIndex < 0)
		{
			NextBulbPostionIndex = MaxPointCount - 1;
		}
		else if (NextBulbPostionIndex >= MaxPointCount)
		{
			NextBulbPostionIndex = 0;
		}
	}

	protected override Vector3 GetNextBulbPostion()
	{
		return MoveStartPoint.position;
	}
}
