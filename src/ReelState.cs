/// <summary>
/// Tracks a reel's phase with nestable pausing: while paused, SetState only records the request,
/// and the pre-pause or last requested state returns once Resume has been called as many times as
/// Pause.
/// </summary>
public class ReelState
{
	// 아직 Reel이 Spin 시작하지 않은 상태
	public enum STATE { WAIT, SYNC, SPIN, STOP, WIN, SPECIAL, IDLE, PAUSE }

	// 릴의 초기 상태는 WAIT
	STATE currentState = STATE.WAIT;

	public STATE State
	{
		get
		{
			return this.currentState;
		}
	}

	STATE reservedState;
	int pauseDepth;

	public bool isPaused()
	{
		return (currentState == STATE.PAUSE);
	}

	public void SetState(STATE state)
	{
		if (currentState == STATE.PAUSE)
		{
			reservedState = state;
			return;
		}

		currentState = state;
	}

	public void Pause()
	{
		if(currentState != STATE.PAUSE)
		{
			reservedState = currentState;
			currentState = STATE.PAUSE;
		}

		pauseDepth++;
	}

	public void Resume()
	{
		if(currentState == STATE.PAUSE)
		{
			if((--pauseDepth) == 0)
			{
				currentState = reservedState;
			}
		}
	}
}
