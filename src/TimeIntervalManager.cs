/*
 * Runs registered listeners once per second from a single coroutine: the first listener added
 * starts the ticking, and removing the last one stops it. A HashSet mirrors the event, so each
 * listener is added at most once and removing an unknown listener is ignored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SingletonPattern;

public class TimeIntervalManager : Singleton<TimeIntervalManager>
{
  Coroutine invokeRoutine;
  event Action secondIntervalFunction;
  HashSet<Action> secondIntervalFunctionMap = new HashSet<Action>();

  public void AddSecondIntervalFunction (Action listener) 
  {
    if (secondIntervalFunctionMap.Contains(listener))
    {
      return;
    }

    secondIntervalFunction += listener;
    secondIntervalFunctionMap.Add(listener);

    if (invokeRoutine == null)
    {
      invokeRoutine = this.StartCoroutine(this.CheckTime());
    }
  }

  public void RemoveSecondIntervalFunction (Action listener) 
  {
    if (!secondIntervalFunctionMap.Contains(listener))
    {
      return;
    }

    secondIntervalFunction -= listener;
    secondIntervalFunctionMap.Remove(listener);

    if (secondIntervalFunctionMap.Count == 0)
    {
      this.StopCoroutine(invokeRoutine);
      invokeRoutine = null;
    }
  }

  IEnumerator CheckTime()
  {
    DateTime currentTime = DateTimeUtil.currentTime;
    DateTime nextTime = currentTime.AddSeconds(1);

    while (true)
    {
      // Targets advance by exactly one second from the start time. If a tick's callbacks finish
      // 0.2 s after their target, the next wait is 0.8 s, so delays do not accumulate.
      TimeSpan waitingTime = nextTime - currentTime;
      yield return new WaitForSeconds((float)waitingTime.TotalSeconds);

      secondIntervalFunction();

      currentTime = DateTimeUtil.currentTime;
      nextTime = nextTime.AddSeconds(1);
    }
  }
}
