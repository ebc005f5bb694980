/*
 * Drives one reel column: a ring of tiles that scrolls downward, wraps each tile from the floor
 * back to the top, and lands on a queued set of symbol ids. Init sizes the buffers, AddTile
 * registers tiles and their rest positions, and SetSymbolSheet picks the strip the reel scrolls
 * through. Spin starts a delayed speed-up that FixedUpdate turns into movement through MoveTiles,
 * which re-types wrapped tiles from the strip. Stop runs StopLine, which adjusts the nextSymbols
 * queue filled by SetVisibleIndex or SetVisibleSymbol, switches to prestop and sets a speed at
 * which MoveTiles drains the queue and snaps the tiles. A bounce, OnStop and the stop callback
 * follow. firstIndex and LocalTileIndex map rows onto the rotating tile list for most methods.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using SlotMachineInfo;
using SlotMachineInfo.Symbol;

public class ClassicLine : MonoBehaviour
{
    protected GameObject feverEffect;
    protected ReelSettings settings;
    /// <summary>
    /// Symbol ids the reel must land on, in row order from the top; while stopping they are
    /// consumed from the end, so entry 0 settles in the top row.
    /// </summary>
    protected List<int> nextSymbols;
    /// <summary>
    /// Entries SetVisibleIndex queues: rows above the window, the window itself, and extra rows;
    /// set in Init or SetTransitionSize.
    /// </summary>
    protected int nextSymbolLength;
    /// <summary>
    /// Next nextSymbols entry MoveTiles places during prestop; it counts down from the end and goes
    /// negative once the queue is drained.
    /// </summary>
    protected int nextSymbolIndex;
    protected List<NewSymbol> symbols;
    protected List<GameObject> backTiles;
    protected Vector3[] positions;
    /// <summary>
    /// Storage index in symbols of the tile currently in the top row; LocalTileIndex adds row
    /// offsets to it modulo settings.size.
    /// </summary>
    protected int firstIndex;
    protected SPIN_STATE spinState;
    protected bool feverMode;

    /// <summary>
    /// Per row (window offset included), whether OnStop activates that tile instead of ending its
    /// spin; set by SetVisibleSymbol, cleared by Spin.
    /// </summary>
    protected bool[] highlightingStop;

    public float feverLoopDuration { get { return settings.durationSpeedHigh; } }

    public int[] symbolSheet { get; private set; }
    protected bool spinEnable;

    public int ReelIndex { get; set; }
    protected int _symbolSheetIndex;
    protected int symbolSheetIndex
    {
        get
        {
            return _symbolSheetIndex;
        }
        // Storing a new index re-types only tiles flagged weakType: row i gets sheet entry index +
        // i - windowOffset, wrapped. Example with windowOffset 1, index 5 and a 20-entry sheet:
        // row 0 shows entry 4, row 1 entry 5. Adding Length before the modulo keeps small indices
        // non-negative.
        set
        {
            _symbolSheetIndex = value;
            if(symbols != null)
            {
                NewSymbol symbolView;
                int sheetIndex = -settings.windowOffset;
                for (int i = 0; i < symbols.Count; i++)
                {
                    symbolView = symbols[LocalTileIndex(i)];
                    if (symbolView.weakType)
                    {
                        symbolView.type = symbolSheet[(_symbolSheetIndex + sheetIndex + symbolSheet.Length) % symbolSheet.Length];
                    }
                    sheetIndex++;
                }
            }
        }
    }

    protected float lineHeight;

    protected float loopSpeed;
    protected Tween loopSpeedTween;

    protected enum SPIN_STATE
    {
        ST_SPIN_NONE,
        ST_SPIN_PRESPIN,
        ST_SPIN_LOOP,
        ST_SPIN_PRESTOP,
        ST_SPIN_STOP,
    }

    protected Coroutine startLineRoutine;
    protected Coroutine stopLineRoutine;

    protected AudioClip feverSound;

    /// <summary>
    /// Maps a row counted from the current top to its storage index; with size 5 and firstIndex 3,
    /// row 4 gives (3 + 4) % 5 = 2.
    /// </summary>
    protected int LocalTileIndex(int index)
    {
        return (firstIndex + index) % settings.size;
    }

    protected Action stopCallback;
    protected bool stopReserved;

    protected GameScene CurSlot;
    public Action<int> ReelSpinStopCallBack;

    public void Init(GameObject _feverEffect, ReelSettings _settings)
    {
        feverEffect = _feverEffect;
        settings = _settings;
        symbols = new List<NewSymbol>(settings.size);
        backTiles = new List<GameObject>(settings.size);
        positions = new Vector3[settings.size];
        highlightingStop = new bool[settings.size];
        // Always at least one extra row beyond the window; with windowOffset 1, windowSize 3 and
        // elementSizeMax 3 the length is 1 + 3 + 4 = 8.
        nextSymbolLength = settings.windowOffset + settings.windowSize + Mathf.Max(1, (settings.elementSizeMax - 1) * 2);
        nextSymbols = new List<int>(nextSymbolLength);

        firstIndex = 0;
        
        spinState = SPIN_STATE.ST_SPIN_NONE;
        
        // Full height of the tile ring; MoveTiles adds it to lift a tile that fell below the floor
        // back to the top.
        lineHeight = settings.elementUnitHeight * settings.size;
    }

    public void SetTransitionSize(int size)
    {
        // Replaces the extra-row count computed in Init and discards any queued symbols.
        nextSymbolLength = settings.windowOffset + settings.windowSize + size;
        nextSymbols = new List<int>(nextSymbolLength);
    }

    public void SetSymbolSheet(int[] sheet, bool spinable = true)
    {
        symbolSheet = sheet;
        spinEnable = spinable;
        if (spinable)
        {
            // A spinnable reel starts at a random strip position; a fixed reel shows the strip
            // from entry 0.
            symbolSheetIndex = UnityEngine.Random.Range(0, symbolSheet.Length - 1);
        }
        else
        {
            symbolSheetIndex = 0;
        }
    }

    public bool SymbolSheetContains(int symbol)
    {
        foreach (int sheetSymbol in symbolSheet)
        {
            if (sheetSymbol == symbol) return true;
        }
        return false;
    }

    /// <summary>
    /// Call after Init, once per tile and at most settings.size times; the tile's current local
    /// position becomes its rest position, and MoveTiles uses the last added one as the bottom of
    /// the column.
    /// </summary>
    public void AddTile(GameObject tile)
    {
        int index = symbols.Count;

        positions[index] = tile.transform.localPosition;

        // set Symbol
        NewSymbol symbol = tile.GetComponent<NewSymbol>();
        symbols.Add(symbol);

        if (symbolSheet != null && symbolSheet.Length > 0)
        {
            symbol.type = symbolSheet[(symbolSheetIndex + index - settings.windowOffset + symbolSheet.Length) % symbolSheet.Length];
        }
        else
        {
            symbol.type = -1;
        }
    }

    public void AddBackTile(GameObject tile)
    {
        backTiles.Add(tile);
    }

    private void SetSymbol(int index, int symbol)
    {
        // Pads with -1 so any index can be written even when earlier entries were never set.
        while (nextSymbols.Count <= index)
        {
            nextSymbols.Add(-1);
        }
        nextSymbols[index] = symbol;

        // 스핀중이 아니면 바로 이미지 적용
        if (spinState == SPIN_STATE.ST_SPIN_NONE && index < settings.size)
        {
            // Only rows that exist as tiles are updated; higher indices only affect the queue.
            symbols[LocalTileIndex(index)].type = symbol;
        }
    }

    public void GetSymbolPosition(List<Vector3> _positionList, int symbol)
    {
        for (int i = 0; i < symbols.Count; i++)
        {
            // Scans in storage order, not row order, and appends world positions without clearing
            // the list.
            if (symbols[i].type == symbol)
            {
                _positionList.Add(symbols[i].transform.position);
            }
        }
    }


    public int GetSymbolIndex(int first, int second)
    {
        int symbolIndex;
        // Returns the first window row, counted from 0, that shows either id; when none matches it
        // also returns 0.
        for (int i = 0; i < settings.windowSize; i++)
        {
            symbolIndex = LocalTileIndex(i + settings.windowOffset);
            if (symbols[symbolIndex].type == first || symbols[symbolIndex].type == second)
            {
                return i;
            }
        }
        return 0;
    }

    public void SetVisibleSymbol(int index, int symbol, bool highlight = false)
    {
        // The window row is shifted by windowOffset so it addresses the same row as the queue and
        // highlightingStop.
        SetSymbol(index + settings.windowOffset, symbol);
        highlightingStop[index + settings.windowOffset] = highlight;
    }

    public void SetVisibleIndex(int sheetIndex)
    {
        if (symbolSheet == null || symbolSheet.Length == 0) return;
        
        // Clearing first drops entries queued by earlier SetVisibleSymbol calls.
        nextSymbols.Clear();
        nextSymbolSheetIndex = sheetIndex;

        // When idle, the setter re-types weakType tiles right away; while spinning the target is
        // queued and MoveTiles applies it during prestop.
        if (spinState == SPIN_STATE.ST_SPIN_NONE)
        {
            symbolSheetIndex = nextSymbolSheetIndex;
        }
        else
        {
            // Example: target 10, windowOffset 1 and nextSymbolLength 8 queue sheet entries 9
            // through 16, wrapping past the end.
            int loopIndex = -settings.windowOffset;
            for (int i = 0; i < nextSymbolLength; i++)
            {
                SetSymbol(i, symbolSheet[(nextSymbolSheetIndex + loopIndex + symbolSheet.Length) % symbolSheet.Length]);
                loopIndex++;
            }
        }
    }

    public void Spin(float delay)
    {
        // Ignored for a reel set non-spinnable or before any tile is added.
        if (!spinEnable || symbols == null || symbols.Count == 0) return;

        spinState = SPIN_STATE.ST_SPIN_PRESPIN;
        stopReserved = false;
        // The routine moves to the loop state after the delay; Stop is accepted during prespin
        // too, and StopLine then cancels this routine.
        startLineRoutine = StartCoroutine(StartLine(delay));

        for (int i = 0; i < settings.size; i++)
        {
            highlightingStop[i] = false;
            symbols[i].StartSpin();
        }
    }

    void FixedUpdate()
    {
        // Tiles move only while loopSpeed is positive; Time.deltaTime inside FixedUpdate gives the
        // fixed step.
        if (loopSpeed > 0)
        {
            MoveTiles(loopSpeed * Time.deltaTime);
        }
    }

    void SetLoopSpeed(float speed)
    {
        // Tweens loopSpeed linearly from its current value; the tween is kept so StopLine can
        // complete it early.
        loopSpeedTween = DOTween.To(() => loopSpeed, (float x) => loopSpeed = x, speed, settings.durationSpeedUp)
            .SetEase(Ease.Linear);
    }

    void MoveTiles(float distance)
    {
        // The floor is half a tile below the last tile's rest position; each tile's y below is
        // measured from it.
        float minY = positions[symbols.Count - 1].y - settings.elementHeight / 2f;
        float y;
        float maxY = 0f;
        int maxIndex = firstIndex;
        int count = 0;
        bool useSheet = symbolSheet != null && symbolSheet.Length > 0;

        for (int i = 0; i < symbols.Count; i++)
        {
            y = symbols[i].gameObject.transform.localPosition.y - distance - minY;

            // A tile that passed the floor wraps up by whole ring heights, and count sums the
            // wraps of all tiles this step. Example: ring height 5, floor -4.5, a tile at -4.2
            // moving 0.5 gives y -0.2, wrapped to 4.8, so it is placed at 0.3.
            if (y < 0)
            {
                do
                {
                    y += lineHeight;
                    count++;
                } while (y < 0);

                // Wrapped tiles become weakType so the symbolSheetIndex setter may re-type them;
                // without a sheet they go blank with -1.
                symbols[i].weakType = true;

                if (!useSheet)
                {
                    symbols[i].type = -1;
                }
            }

            // The highest tile after wrapping becomes the new top row.
            if (maxY < y)
            {
                maxY = y;
                maxIndex = i;
            }
            // Translating by the difference places the tile at floor plus y.
            symbols[i].gameObject.transform.Translate(0, minY + y - symbols[i].gameObject.transform.localPosition.y, 0);
        }

        if (count > 0)
        {
            if (spinState == SPIN_STATE.ST_SPIN_PRESTOP)
            {
                // During prestop, wrapped tiles take queued symbols instead of strip entries,
                // feeding from nextSymbolIndex downward; when the queue empties, the tile given
                // entry 0 becomes the top row.
                if (nextSymbolIndex >= 0)
                {
                    firstIndex = maxIndex;

                    // set top symbol
                    int symbolIndex;
                    for (int i = count - 1; i >= 0; i--)
                    {
                        symbolIndex = LocalTileIndex(i);
                        symbols[symbolIndex].type = nextSymbols[nextSymbolIndex];
                        nextSymbolIndex--;
                        if (nextSymbolIndex < 0)
                        {
                            firstIndex = symbolIndex;
                            break;
                        }
                    }
                }
            }
            else
            {
                firstIndex = maxIndex;
                if (useSheet)
                {
                    // Moving the strip index back by the wrap count makes the setter give the new
                    // top tiles the entries preceding the old top, so the strip scrolls without a
                    // seam.
                    symbolSheetIndex = (symbolSheetIndex - count + symbolSheet.Length) % symbolSheet.Length;
                }
            }
        }

        // Finishes once the queue is drained and the top tile has reached or passed the first rest
        // position.
        if (spinState == SPIN_STATE.ST_SPIN_PRESTOP && nextSymbolIndex < 0)
        {
            if (symbols[firstIndex].transform.localPosition.y <= positions[0].y)
            {
                // Every tile snaps to its row's rest position and loses weakType, so the following
                // setter only stores the target index and re-types no tile.
                for (int i = 0; i < symbols.Count; i++)
                {
                    symbols[LocalTileIndex(i)].transform.localPosition = positions[i];
                    symbols[LocalTileIndex(i)].weakType = false;
                }

                symbolSheetIndex = nextSymbolSheetIndex;

                // Zero speed halts movement in FixedUpdate; the STOP state releases the wait in
                // StopLine, and ReelStop reports before the bounce plays.
                loopSpeed = 0;
                spinState = SPIN_STATE.ST_SPIN_STOP;
                ReelStop();
            }
        }
    }

    public void Stop(bool fever, Action callback = null, AudioClip _feverSound = null)
    {
        // A second stop is ignored unless it upgrades a normal reserved stop to fever; stops
        // outside prespin or loop are always ignored, and keep the callback already given.
        if ((stopReserved && (!feverMode || fever))
            || (spinState != SPIN_STATE.ST_SPIN_PRESPIN && spinState != SPIN_STATE.ST_SPIN_LOOP)) return;
        // A repeated call reaches this point only when the reserved stop was fever and this one is
        // normal; the new callback replaces the old one.
        stopCallback = callback;

        stopReserved = true;
        // Cancels a delayed fever StopLine held from an earlier call and hides its effect and
        // sound, so only the new stop drives the reel.
        if (stopLineRoutine != null)
        {
            StopCoroutine(stopLineRoutine);
            stopLineRoutine = null;

            if (feverEffect != null)
            {
                feverEffect.SetActive(false);
            }

            if (feverSound != null)
            {
                SoundHelper.StopEffect(feverSound);
            }
        }
        feverMode = fever;

        // Fever raises the speed to spinSpeedHigh and delays the stop by durationSpeedHigh, moving
        // the effect to this reel's x; with no clip given the default fever sound plays, otherwise
        // the given clip is restarted.
        if (feverMode)
        {
            SetLoopSpeed(settings.spinSpeedHigh);
            stopLineRoutine = StartCoroutine(StopLine(settings.durationSpeedHigh));

            if (feverEffect != null)
            {
                feverEffect.transform.position = new Vector3(transform.position.x, feverEffect.transform.position.y, feverEffect.transform.position.z);
                feverEffect.SetActive(true);
                if (null == _feverSound)
                {
                    feverSound = SoundHelper.PlayEffect(SoundHelper.FX_ID.FEVER_FX);
                }
                else
                {
                    SoundManager.Instance.StopClip(_feverSound);
                    SoundManager.Instance.PlayClip(_feverSound, false);
                    feverSound = _feverSound;
                }
            }

        }
        else
        {
            // A normal stop begins at once, and its routine is not kept in stopLineRoutine.
            StartCoroutine(StopLine(0));
        }
    }

    public void PlayEffect(int visibleIndex, float duration, Color lineColor,float offsetZ = -2)
    {
        // visibleIndex is a window row; a tile that is inactive or not idle gets no effect.
        NewSymbol symbol = symbols[LocalTileIndex(visibleIndex + settings.windowOffset)];
        if (!symbol.gameObject.activeSelf) return;

        if (symbol.isIdle)
        {
            GameObject tile=null, back=null;
            if( !lineColor.Equals( Color.clear) ) // For Pelririo: Change Line Color
            {
                Transform group = symbol.effectLayer.transform.FindChild("symbol_box");
                
                if(group)
                {
                    SpriteRenderer spr = group.gameObject.GetComponent<SpriteRenderer>();
                    spr.color = lineColor;
                }
            }

            tile = symbol.gameObject;
            // Back tiles are looked up by window row directly, without the rotation applied to
            // symbols.
            if (visibleIndex < backTiles.Count)
            {
                back = backTiles[visibleIndex];
            }

            // Both objects shift along z by offsetZ for the effect and shift back by the same
            // amount in the completion callback.
            if (tile) tile.transform.Translate(0, 0, offsetZ);
            if (back) back.transform.Translate(0, 0, offsetZ);
            
            symbol.PlayEffect(duration,
                () =>
                {
                    if (tile) tile.transform.Translate(0, 0, -offsetZ);
                    if (back) back.transform.Translate(0, 0, -offsetZ);
                });
        }
    }

    public void StopEffect()
    {
        for (int i = 0; i < settings.size; i++)
        {
            symbols[i].StopEffect();
        }
    }

    IEnumerator StartLine(float dTime)
    {
        yield return new WaitForSeconds(dTime);

        spinState = SPIN_STATE.ST_SPIN_LOOP;
        // Speed restarts from zero so SetLoopSpeed accelerates the reel from rest over
        // durationSpeedUp.
        loopSpeed = 0;

        SetLoopSpeed(settings.spinSpeed);

        yield break;
    }

    public virtual IEnumerator StopLine(float dTime)
    {
        yield return new WaitForSeconds(dTime);

        // Cancelling here covers a stop that arrives before the delayed start has run.
        if (startLineRoutine != null)
        {
            StopCoroutine(startLineRoutine);
            startLineRoutine = null;
        }

        if (loopSpeedTween != null && loopSpeedTween.IsActive())
        {
            // Kill(true) completes the tween, so loopSpeed jumps to its target before the prestop
            // speed is computed.
            loopSpeedTween.Kill(true);
        }

        TransitToNextSymbols(symbolSheetIndex);
        // Time to move one tile height, at no less than spinSpeed.
        float unitSpinTime = settings.elementUnitHeight / Mathf.Max(loopSpeed, settings.spinSpeed);
        int prestopCount = nextSymbols.Count;
        nextSymbolIndex = prestopCount - 1;

        spinState = SPIN_STATE.ST_SPIN_PRESTOP;
        // The speed lets the top tile cover its offset above the first rest position plus one tile
        // height per queued symbol in prestopCount unit times. Example: unit height 1, speed 10, 8
        // queued, offset 0.4: 8.4 over 0.8 s gives 10.5.
        float prestopDistance = symbols[LocalTileIndex(0)].gameObject.transform.localPosition.y - positions[0].y + prestopCount * settings.elementUnitHeight;
        float prestopDuration = prestopCount * unitSpinTime;
        loopSpeed = prestopDistance / prestopDuration;

        // MoveTiles sets STOP once the queue is drained and the tiles are snapped.
        yield return new WaitWhile(() => spinState != SPIN_STATE.ST_SPIN_STOP);

        // Without a curve, the reel's own transform dips by elementHeight times stopBounceRate
        // over half the bounce time and eases back over the other half, with OnStop at the bottom;
        // with a curve, one full-length tween uses it as the ease and calls OnStop at its end.
        if (settings.stopBounceCurve == null)
        {
            float unitDuration = settings.durationStopBounce / 2;
            transform.DOLocalMoveY(-settings.elementHeight * settings.stopBounceRate, unitDuration)
                .SetEase(Ease.OutQuad)
                .OnComplete(()=>
                {
                    transform.DOLocalMoveY(0, unitDuration)
                        .SetEase(Ease.InQuad);
                    OnStop();
                });
        }
        else
        {
            transform.DOLocalMoveY(-settings.elementHeight * settings.stopBounceRate, settings.durationStopBounce)
                .SetEase(settings.stopBounceCurve)
                .OnComplete(OnStop);
        }
        // The reel returns to idle only after the full bounce time; then the stop callback runs
        // once and is cleared.
        yield return new WaitForSeconds(settings.durationStopBounce);
        
        spinState = SPIN_STATE.ST_SPIN_NONE;
        if( null != stopCallback )
        {
            stopCallback();

            stopCallback = null;
        }
        yield break;
    }

    /// <summary>
    /// Reports this reel's index when the tiles land, before the bounce.
    /// </summary>
    void ReelStop()
    {
        if (ReelSpinStopCallBack != null)
        {
            ReelSpinStopCallBack(ReelIndex);
        }
    }

    void OnStop()
    {
        if (feverEffect != null)
        {
            feverEffect.SetActive(false);
        }

        feverSound = null;
        // Rows flagged through SetVisibleSymbol's highlight get Activate; all others get EndSpin.
        for (int i = 0; i < symbols.Count; i++)
        {
            if (highlightingStop[i])
            {
                symbols[LocalTileIndex(i)].Activate();
            }
            else
            {
                symbols[LocalTileIndex(i)].EndSpin();
            }
        }
    }

    public GameObject GetVisibleTile(int index)
    {
        // Adding windowOffset to the local index modulo size gives the same tile as row index +
        // windowOffset.
        return symbols[(LocalTileIndex(index) + settings.windowOffset) % settings.size].gameObject;
    }

    public bool IsIdle
    {
        get { return spinState == SPIN_STATE.ST_SPIN_NONE; }
    }

    protected int nextSymbolSheetIndex;

    /// <summary>
    /// Rewrites the tail of nextSymbols, the entries that scroll in first, so they continue the
    /// strip from the entry at the current top row, currentSheetIndex - windowOffset.
    /// </summary>
    protected void TransitToNextSymbols(int currentSheetIndex)
    {
        int maxSheetIndex = symbolSheet.Length;
        int sheetIndex = (currentSheetIndex - settings.windowOffset + maxSheetIndex) % maxSheetIndex;
        int index = nextSymbols.Count - 1;

        if (index >= 0)
        {
            SymbolInfo symbolSizeInfo = Symbol.GetSymbolWithID(symbolSheet[sheetIndex]);
            // 보드 심볼이 빈공간 (0) 심볼인 경우, 보드 상단에 올 수 있도록 처리.
            while (symbolSizeInfo.size == 0)
            {
                // Each step back copies the preceding strip id into the tail, from the last entry
                // backwards, until a non-zero-size id has been copied.
                sheetIndex = (sheetIndex - 1 + maxSheetIndex) % maxSheetIndex;
                symbolSizeInfo = Symbol.GetSymbolWithID(symbolSheet[sheetIndex]);
                nextSymbols[index--] = symbolSizeInfo.id;
            }

            SymbolInfo nextSymbolSizeInfo = Symbol.GetSymbolWithID(nextSymbols[index]);
            // When the next tail entry is not size 1, size-0 entries are counted going back from
            // it, and nextSymbolInterm ends one past that count. Example: a size-0 entry preceded
            // by a size-3 entry gives 2; since 3 > 2, two more preceding strip ids overwrite the
            // entries at index and index - 1.
            if (nextSymbolSizeInfo.size != 1)
            {
                int nextSymbolInterm = 1;
                SymbolInfo nextSymbolSizeInfoOrg = nextSymbolSizeInfo;
                // N 사이즈 심볼인 경우 중간에 0 or 1 사이즈 심볼이 있는 지 판단 (정상적이라면 1사이즈 심볼이 와야 함)
                while (nextSymbolSizeInfoOrg.size == 0)
                {
                    nextSymbolSizeInfoOrg = Symbol.GetSymbolWithID(nextSymbols[index - nextSymbolInterm]);
                    nextSymbolInterm++;
                }

                if (nextSymbolSizeInfoOrg.size > nextSymbolInterm)
                {
                    // add extra tile between symbols
                    for (int i = 0; i < nextSymbolInterm; i++)
                    {
                        sheetIndex = (sheetIndex - 1 + maxSheetIndex) % maxSheetIndex;
                        nextSymbols[index--] = symbolSheet[sheetIndex];
                    }
                }
            }

            symbolSizeInfo = Symbol.GetSymbolWithID(symbolSheet[sheetIndex]);
            // 보드 심볼이 빈공간 (0) 심볼인 경우, 보드 하단에 올 수 있도록 처리.
            while (symbolSizeInfo.size == 0)
            {
                // Each step forward past a size-0 strip entry removes the queued entry at index +
                // 1, shortening the queue and so the prestop distance.
                sheetIndex = (sheetIndex + 1) % maxSheetIndex;
                symbolSizeInfo = Symbol.GetSymbolWithID(symbolSheet[sheetIndex]);
                nextSymbols.RemoveAt(index + 1);
            }
        }
    }

    private int GetSymbolSize(int sheetIndex)
    {
        SymbolInfo symbolSizeInfo = Symbol.GetSymbolWithID(symbolSheet[sheetIndex]);
        return symbolSizeInfo.size;
    }
}
