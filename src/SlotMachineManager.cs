/*
 * Holds the parsed list of slot machines, offers lookups by id, position, level and type, and
 * polls the server for jackpot prize pools. StartJackpotPrizeUpdate sets the delay to 2 s and
 * makes a request. Each response, whether it succeeds or fails, schedules the next request after
 * the current delay and then raises the delay by 2, up to 10 (2, 4, 6, 8, 10, 10…). A successful
 * response rebuilds jackpotMap, recomputes every machine's jackpotPrize for the last bet and
 * raises OnJackpotPrizePoolUpdate. StopJackpotPrizeUpdate clears the enable flag and cancels the
 * pending wait.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;
using SingletonPattern;

public class SlotMachineManager : Singleton<SlotMachineManager>
{
	/// <summary>
	/// Polling delays in seconds: starts at the base, grows by the step after each response, and is
	/// capped at the max.
	/// </summary>
	private const float jackpotPrizeUpdateTermBase = 2;
	private const float jackpotPrizeUpdateTermMax = 10;
	private const float jackpotPrizeUpdateTermVel = 2;

	// 슬롯머신
	private MachineShortInfo[]		machineList;

	// 잭팟
	private Dictionary<string, MachineShortInfo>			idMap = new Dictionary<string, MachineShortInfo>();
	private Dictionary<string, JackpotPrizePool>		jackpotMap = new Dictionary<string, JackpotPrizePool>();

	public event Action OnJackpotPrizePoolUpdate;
	
	private bool		jackpotPrizeUpdateEnable;
	/// <summary>
	/// Delay used for the next scheduled request; reset to the base on every start.
	/// </summary>
	public float		jackpotPrizeUpdateTerm;
	/// <summary>
	/// Handle to the pending wait, kept so that a stop can cancel it.
	/// </summary>
	private Coroutine	jackpotPrizeUpdateCoroutine;

	/////////////////////////////////////////////
	#region MachineList
	public void SetupWithParse( JsonData machineListData )
	{
		// Replaces the whole list. With duplicate types, both entries stay in the array but idMap
		// keeps the later one.
		int total = machineListData.Count;
		machineList = new MachineShortInfo[total];

		idMap.Clear();
		for ( int i = 0; i < total; i++ )
		{
			JsonData item = machineListData[i];
			MachineShortInfo machineInfo = JsonMapper.ToObject<MachineShortInfo>( item.ToJson() );
			// The id is copied from the type, so GetMachineId(type) returns the type itself for
			// any listed machine.
			machineInfo.id = machineInfo.type;
			machineList[i] = machineInfo;
			idMap[machineInfo.id] = machineInfo;
		}
	}

	public int numberOfMachines
	{
		get
		{
			if ( machineList != null )
				return machineList.Length;

			return 0;
		}
	}
	
	public MachineShortInfo GetMachineInfoAtIndex( int index )
	{
		// Position is 1-based, so index 0 matches position 1. If no position matches, it falls
		// back to the raw array slot, which throws when the index is out of range.
		for( int i = 0; i < machineList.Length; i++ )
		{
			if( index == machineList[ i ].position - 1 )
				return machineList[ i ];
		}
		
		return machineList[index];
	}
	
	public MachineShortInfo GetMachineInfo( string id )
	{
		MachineShortInfo result;
		if ( idMap.TryGetValue( id, out result ) )
			return result;

		return null;
	}

	public MachineShortInfo GetMachineInfoWithMinLevel( int level )
	{
		// Only an exact minLevel match counts, and the first one in list order is returned.
		for ( int i = 0; i < machineList.Length; i++ )
		{
			if ( machineList[i].minLevel == level )
				return machineList[i];
		}

		return null;
	}

	public string GetMachineId( string type )
	{
		for( int i = 0; i < machineList.Length; i++ )
		{
			if( type == machineList[i].type )
				return machineList[i].id;
		}
		return string.Empty;
	}

	public string GetMachineVersion( string _slotName )
	{
		for( int i = 0; i < machineList.Length; i++ )
		{
			if ( _slotName == machineList[i].id )
				return machineList[i].version;
		}
		// "0.0.0" is the result when no machine has this id.
		return "0.0.0";
	}
	
	public int GetMachineAssetVersion( string _slotName )
	{
		return AccountManager.Instance.assetVer.SceneVersion( _slotName );
	}
	#endregion

	/////////////////////////////////////////////
	#region JackpotPrizePool
	public void StartJackpotPrizeUpdate()
	{
		// The guard keeps a second start from opening a parallel chain of requests while polling
		// is already on.
		if ( !jackpotPrizeUpdateEnable )
		{
			jackpotPrizeUpdateEnable = true;
			jackpotPrizeUpdateTerm = jackpotPrizeUpdateTermBase;
			GetJackpotPrizePoolList();
		}
	}

	/// <summary>
	/// Stops the jackpot prize update.
	/// </summary>
	public void StopJackpotPrizeUpdate()
	{
		// Cancels a pending wait so that a later start does not run alongside it.
		jackpotPrizeUpdateEnable = false;
		if ( jackpotPrizeUpdateCoroutine != null )
		{
			StopCoroutine( jackpotPrizeUpdateCoroutine );
			jackpotPrizeUpdateCoroutine = null;
		}
	}

	/// <summary>
	/// Gets the jackpot prize pool list.
	/// </summary>
	void GetJackpotPrizePoolList()
	{
		var param = AccountManager.Instance.CreateSessionParameter();

		if ( param == null )
		{
			OnJackpotPrizePoolListFail();
		}
		else
		{
			WWWManager.Instance.RequestPost( WWWManager.URL_JACKPOT_LIST, param, JackpotPrizePoolListCallback );
		}
	}

	void JackpotPrizePoolListCallback( JsonData data )
	{
		ResponseUtil responseData = new ResponseUtil( data );

		if ( responseData.IsSuccess == true )
		{
			// The map is rebuilt from scratch on each success; Dictionary.Add throws if two pools
			// share a name.
			List<JackpotPrizePool> jackpotList = JsonMapper.ToObject<List<JackpotPrizePool>>( responseData.data.ToJson() );
			
			jackpotMap.Clear();
			foreach( JackpotPrizePool jackpot in jackpotList )
			{
				jackpotMap.Add( jackpot.name, jackpot );
			}
			
			OnJackpotPrizePoolListSuccess();
		}
		else
		{
			OnJackpotPrizePoolListFail();
		}

		
		// The next request is scheduled in both branches, with the delay taken before it is
		// raised.
		jackpotPrizeUpdateCoroutine = StartCoroutine( AutoUpdateJackpotPrizePool( jackpotPrizeUpdateTerm ) );

		if ( jackpotPrizeUpdateTerm < jackpotPrizeUpdateTermMax )
		{
			// Example: 2 becomes 4, then 6, then 8; 8 + 2 = 10 is the cap, after which the delay
			// stays at 10.
			jackpotPrizeUpdateTerm = Mathf.Min( jackpotPrizeUpdateTerm + jackpotPrizeUpdateTermVel, jackpotPrizeUpdateTermMax );
		}
	}
	
	void UpdateMachineJackpotPrizes( long totalBet )
	{
		for( int i = 0; i < machineList.Length; i++ )
		{
			string jackpot = machineList[i].jackpot;
			
			if ( !string.IsNullOrEmpty( jackpot ) )
			{
				// Every non-empty jackpot name in the machine list must exist in jackpotMap, or
				// the indexer throws.
				machineList[i].jackpotPrize = jackpotMap[ jackpot ].GetPrizePool( totalBet );
			}
		}
		
		if ( OnJackpotPrizePoolUpdate != null )
			OnJackpotPrizePoolUpdate();
	}
	
	void OnJackpotPrizePoolListSuccess()
	{
		// Prizes are computed for the bet last stored on the account.
		UpdateMachineJackpotPrizes( AccountManager.Instance.lastBettingCoin );
	}

	void OnJackpotPrizePoolListFail()
	{
	}

	IEnumerator AutoUpdateJackpotPrizePool( float delay )
	{
		yield return new WaitForSeconds( delay );

		// The flag is checked again after the wait, so a stop during the delay ends the chain.
		if ( jackpotPrizeUpdateEnable )
			GetJackpotPrizePoolList();
	}
	#endregion

	/// <summary>
	/// 입력된 sceneName에 해당하지 않으며 slotIds에 포함된 플레이 가능한 슬롯머신 정보들을 반환.
	/// 만약 그런 슬롯머신을 찾지 못했다면 slotIds 내 슬롯머신 중 랜덤 하나 반환.
	/// </summary>
	/// <returns>The usable machine infos.</returns>
	/// <param name="sceneName">Scene name.</param>
	/// <param name="slotIds">Slot identifiers.</param>
	public MachineShortInfo[] GetUsableMachineInfos( string sceneName, string[] slotIds )
	{
		List<MachineShortInfo> result = new List<MachineShortInfo>();

		int level = AccountManager.Instance.level;
		MachineShortInfo machineInfo;
		// A machine qualifies if it is not in development, is open to all or unlocked by the
		// player's level, is not the current scene, and has an id listed in slotIds. An id listed
		// twice is added twice.
		for( int i = 0; i < machineList.Length; i++ )
		{
			machineInfo = machineList[i];
			if ( machineInfo.isDeveloping ) continue;

			if ( machineInfo.isOpenToAll || machineInfo.minLevel <= level )
			{
				if ( machineInfo.id != sceneName )
				{
					foreach ( string slotId in slotIds )
					{
						if ( machineInfo.id == slotId )
						{
							result.Add( machineInfo );
						}
					}
				}
			}
		}
		if ( result.ToArray().Length == 0 )
		{
			// The fallback ignores level and scene, and it is null when the random id is not in
			// idMap.
			result.Add( GetMachineInfo( slotIds[ UnityEngine.Random.Range( 0, slotIds.Length ) ] ) );
		}
		return result.ToArray();
	}
}
