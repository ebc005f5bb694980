/*
 * Lights a ring or track of pooled SlotBulb sprites over a set of fixed positions. On Start, a
 * subclass's InitBulbLights sets MaxPointCount. GetBulbsAllPostion then steps NextBulbPostionIndex
 * that many times through UpdateNextBulbPositionDirection, CheckNormal and GetNextBulbPostion, and
 * caches each position in BulbsAllPosition. Once NormalAction or HitAction has started the loop,
 * Update either re-runs NormalAction every NormalAction_Speed seconds or calls UpdateHit every
 * frame. Subclasses light bulbs through MakeSlotBulb and ContinueLighting, which draw from a pool
 * that grows on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulbMovePoints : MonoBehaviour
{
	[SerializeField]
	SlotBulb BulbPrefab;

	[SerializeField]
	float BulbScale = 1f;

	[SerializeField]
	protected bool IsRelyByTime;

	[SerializeField]
	bool IsPlayAwake;

	/// <summary>
	/// True steps NextBulbPostionIndex by +1 per step, false by -1.
	/// </summary>
	[SerializeField]
	protected bool Direction;

	[SerializeField]
	protected Vector2 BulbDist;

	[SerializeField]
	protected float Speed;

	[SerializeField]
	int BulbSortingOrder;

	[SerializeField]
	protected Transform MoveStartPoint;

	protected Vector2 RotationNormal;
	/// <summary>
	/// Gates Update. It is set by NormalAction, HitAction and ResumeBulbLights, and cleared by
	/// StopBulbLights and PauseBulbLights.
	/// </summary>
	bool IsStartRotation;

	protected float RotationTimeTick = 0;
	
	/// <summary>
	/// Must be set by the subclass's InitBulbLights before Start builds the position cache. With 0,
	/// no positions are cached.
	/// </summary>
	protected int MaxPointCount;

	/// <summary>
	/// Filled once in GetBulbsAllPostion. Later calls return early while the list is non-empty.
	/// </summary>
	protected List<Vector3> BulbsAllPosition = new List<Vector3>();
	/// <summary>
	/// Pool of every bulb created so far. Inactive entries are reused before new ones are
	/// instantiated.
	/// </summary>
	List<SlotBulb> Bulbs = new List<SlotBulb>();

	protected int NextBulbPostionIndex = 0;

	[SerializeField]
	Transform PointParent;
	
	[SerializeField]
	bool IsHitAction;

	float NormalActionTimeTick = 0;


	[SerializeField]
	protected float NormalAction_BulbDuration;
	[SerializeField]
	float NormalAction_Speed;
	[SerializeField]
	protected int NormalAction_LightingCount;
	[SerializeField]
	protected int NormalAction_LightingCountinueCount;

	protected bool NormalAction_Flag;

	[SerializeField]
	protected float TwinkleSpeed;
	
	[SerializeField]
	protected float TwinkleDuration;

	protected float TwinkleTimeTick = 0;

	/// <summary>
	/// InitBulbLights must run first, because GetBulbsAllPostion loops MaxPointCount times.
	/// </summary>
	void Start () 
	{
		InitBulbLights();
		GetBulbsAllPostion();

		if(IsPlayAwake)
			NormalAction();
	}

	protected virtual void InitBulbLights()
	{
	}

	void StartBulblights ()
	{
		IsStartRotation = true;
	}

	/// <summary>
	/// Ends only bulbs that are active now and halts the Update loop. A later NormalAction or
	/// HitAction restarts it.
	/// </summary>
	public void StopBulbLights()
	{
		for(int i = 0; i <Bulbs.Count; i++ )
		{
			if(Bulbs[i].GetIsActive)
				Bulbs[i].EndBulb();
		}

		IsStartRotation = false;
	}

	public void PauseBulbLights()
	{
		for(int i = 0; i <Bulbs.Count; i++ )
		{
			if(Bulbs[i].GetIsActive)
				Bulbs[i].PauseBulb();
		}

		IsStartRotation = false;
	}

	public void ResumeBulbLights()
	{
		for(int i = 0; i <Bulbs.Count; i++ )
		{
			if(Bulbs[i].GetIsActive)
				Bulbs[i].ResumeBulb();
		}
		
		StartBulblights();
	}
	
	/// <summary>
	/// Subclass overrides call this base first, which restarts the loop and returns to normal mode
	/// before they light their bulbs.
	/// </summary>
	public virtual void NormalAction()
	{
		StartBulblights();
		IsHitAction = false;
	}

	public void HitAction()
	{
		StartBulblights();
		IsHitAction = true;
	}

	/// <summary>
	/// Lights _headCount groups spread evenly around the cached positions. Example: with 20
	/// positions, 4 heads, _ContinueCount 2 and start 18, slotCount is 5. Head 0 lights 18, 19 and
	/// 0, and head 1 lights 3, 4 and 5.
	/// </summary>
	protected virtual void ContinueLighting( int _startIndex , int _headCount , int _ContinueCount , float _bulbTime )
	{

		if( _headCount > BulbsAllPosition.Count)
		{
			_headCount = BulbsAllPosition.Count;
		}
		
		// Spacing between the first bulbs of successive groups, using integer division.
		int slotCount = BulbsAllPosition.Count / _headCount;
		
		if(slotCount < _ContinueCount)
		{
			_ContinueCount = slotCount;
		}
		
		
		int nextStarIndex = _startIndex;
		for (int head = 0; head < _headCount; head++) 
		{
			// The bound is inclusive, so each group lights _ContinueCount + 1 bulbs.
			for (int i = 0; i <= _ContinueCount; i++) 
			{
				int Continueindex = nextStarIndex+(slotCount*head) + i;
				
				// Wraps past the end by subtracting the count once.
				if(Continueindex >= BulbsAllPosition.Count)
				{
					Continueindex -= BulbsAllPosition.Count;
				}
				
				MakeSlotBulb(BulbsAllPosition[Continueindex] , _bulbTime );
			}
			
		}
	}

	void Update()
	{
		if(!IsStartRotation)
			return;

		if(!IsHitAction)
		{
			NormalActionTimeTick += Time.deltaTime;

			// With NormalAction_Speed 0.5 the step fires about every half second. Resetting to 0
			// drops the overshoot.
			if(NormalActionTimeTick >= NormalAction_Speed)
			{
				NormalActionTimeTick = 0;
				NormalAction();
			}
				
		}
		else
		{
			UpdateHit();
		}
	}

	protected virtual void UpdateHit()
	{
	}

	protected void UpdateNextBulbPositionDirection()
	{
		if(Direction)
		{
			NextBulbPostionIndex += 1;
			
		}
		else
		{
			NextBulbPostionIndex -= 1;
		}

		// Runs after each step so subclasses can wrap the index and set up the next move.
		CheckNormal();
	}

	protected virtual void CheckNormal()
	{
	}

	protected virtual Vector3 GetNextBulbPostion()
	{
		return Vector3.zero;
	}

	/// <summary>
	/// Returns the first inactive pooled bulb, or else instantiates a new one from BulbPrefab and
	/// adds it to the pool.
	/// </summary>
	SlotBulb GetSlotBulb()
	{
		SlotBulb tempBulb = null;

		for(int i = 0; i <Bulbs.Count; i++ )
		{
			if(!Bulbs[i].GetIsActive)
			{
				tempBulb = Bulbs[i];
				break;
			}
		}

		if(tempBulb == null)
		{
			tempBulb = GameObject.Instantiate(BulbPrefab.gameObject).GetComponent<SlotBulb>();

			tempBulb.transform.parent = transform;
			Bulbs.Add(tempBulb);
		}

		return tempBulb;
	}
	
	/// <summary>
	/// Entry i holds the position produced after i + 1 steps, since the index moves before each
	/// position is read.
	/// </summary>
	void GetBulbsAllPostion()
	{
		if(BulbsAllPosition.Count > 0)
		{
			return;

		}

		for(int i = 0; i < MaxPointCount; i++)
		{
			UpdateNextBulbPositionDirection();
			BulbsAllPosition.Add(GetNextBulbPostion());
		}
	}

	protected void MakeSlotBulb(Vector3 _pos , float _bulbTime )
	{
		
		SlotBulb tempBulb = GetSlotBulb();

		tempBulb.StartBulb(_pos , _bulbTime , BulbScale , BulbSortingOrder);
	}
}
