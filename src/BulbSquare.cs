/*
 * Builds a rectangular track of 2 × (Square_Size.x + Square_Size.y) points. CheckNormal chooses
 * the edge from the index and sets the step direction and offset. GetNextBulbPostion moves
 * MoveStartPoint one step and returns its position plus the offset. Normal mode lights groups from
 * a random start, and hit mode twinkles alternate points.
 */
using UnityEngine;

public class BulbSquare : BulbMovePoints 
{
	Vector2 Square_StartOffset;

	[SerializeField]
	Vector2 Square_Size;


	protected override void InitBulbLights()
	{
		base.InitBulbLights();
		// Example: Square_Size (4, 3) gives 14 perimeter points.
		MaxPointCount = (int)(Square_Size.x * 2 + Square_Size.y * 2);
	}

	public override void NormalAction()
	{
		base.NormalAction();
		
		// The integer Random.Range excludes its maximum, so the start falls in 0 to Count - 2.
		int startIndex = Random.Range(0, BulbsAllPosition.Count - 1);

		ContinueLighting(startIndex , NormalAction_LightingCount ,NormalAction_LightingCountinueCount , NormalAction_BulbDuration );
	}

	bool StartIndex;
	protected override void UpdateHit()
	{
		bool tempBool = true;
		TwinkleTimeTick += Time.deltaTime;

		if(TwinkleTimeTick > TwinkleSpeed)
		{
			
			int startIndex = 0;
			// Alternates between even and odd starts, as in BulbRound's twinkle.
			if(StartIndex)
			{
				startIndex = 1;
			}
			
			ContinueLighting(startIndex ,(int)( BulbsAllPosition.Count * 0.5f ) , 0 , TwinkleDuration);
			
			StartIndex ^= tempBool;
			
			
			TwinkleTimeTick = 0;
		}
	}

	protected override void CheckNormal( )
	{
		// Only single steps are taken, so checking for exactly -1 or MaxPointCount is enough to
		// wrap.
		if (NextBulbPostionIndex <= -1)
		{
			NextBulbPostionIndex = MaxPointCount - 1;
		}
		else if (NextBulbPostionIndex == MaxPointCount)
		{
			NextBulbPostionIndex = 0;
		}
		
		// Edges by index with Square_Size (4, 3): 0–3, 4–6, 7–10 and 11–13. Each edge sets
		// RotationNormal as the unit step direction, which depends on Direction.
		if(NextBulbPostionIndex >= 0 && NextBulbPostionIndex <= Square_Size.x - 1)
		{
			if(Direction)
				RotationNormal = new Vector2( 1 , 0 );
			else
				RotationNormal = new Vector2( -1 , 0 );

			Square_StartOffset = Vector2.zero;
		}
		else if(NextBulbPostionIndex >= Square_Size.x && NextBulbPostionIndex <= Square_Size.x + Square_Size.y -1)
		{
			if(Direction)
			{
				RotationNormal = new Vector2( 0 , -1 );
				Square_StartOffset = new Vector2( 0.15f , -0.14f + BulbDist.y  );
			}			
			else
			{
				RotationNormal = new Vector2( 0 , 1 );
				Square_StartOffset = new Vector2( 0.15f - BulbDist.x  , -0.14f );
			}
			
			
		}
		else if(NextBulbPostionIndex >= Square_Size.x +Square_Size.y && NextBulbPostionIndex <= Square_Size.x*2 + Square_Size.y -1)
		{
			if(Direction)
			{
				Square_StartOffset = new Vector2( BulbDist.x , -0.12f );
				RotationNormal = new Vector2( -1 ,0 );
			}
			else
			{
				Square_StartOffset = new Vector2( -BulbDist.x , -0.12f );
				RotationNormal = new Vector2( 1 ,0 );
			}
			
			
		}
		else if(NextBulbPostionIndex >= Square_Size.x *2 + Square_Size.y && NextBulbPostionIndex <= Square_Size.x*2 + Square_Size.y*2 -1 )
		{

			if(Direction)
			{
				Square_StartOffset = new Vector2( -0.13f + BulbDist.x , -0.14f );
				RotationNormal = new Vector2( 0 , 1 );
			}
			else
			{
				Square_StartOffset = new Vector2( -0.13f  , -0.14f + BulbDist.y );
				RotationNormal = new Vector2( 0  , -1 );
			}
		}



		
	}


	protected override Vector3 GetNextBulbPostion()
	{
		// Moves the point permanently, with BulbDist scaling x and y separately, so each cached
		// position builds on the one before.
		MoveStartPoint.position = new Vector3(MoveStartPoint.position.x + (RotationNormal.x * BulbDist.x), MoveStartPoint.position.y + (RotationNormal.y * BulbDist.y), 0);
		Vector3 temp = MoveStartPoint.position + new Vector3(Square_StartOffset.x , Square_StartOffset.y , 0);
		
		return temp;
		
	}
}
