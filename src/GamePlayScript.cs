using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Scene wiring (public fields):
//   ScoreText    - the Text in the game view's ScoreDisplayer; shows the segments passed.
//   StepDuration - seconds of game time the character takes per block (default 0.25).
// The track, its block objects and the character (the selected character's prefab) are laid under
// this object's transform, one unit of x per block.
/// <summary>
/// The run: the character moves one block per StepDuration, a tap jumps over the danger right ahead
/// by LevelSegment's leap rules, and walking or landing on a hole, spikes, a saw or a cactus ends
/// the run. Each segment passed scores one point.
/// </summary>
public class GamePlayScript : MonoBehaviour
{
    public Text ScoreText;
    public float StepDuration = 0.25f;

    const int StartLength = 8;
    const int MinSegmentLength = 4;
    const int MaxSegmentLength = 10;
    const int BlocksAhead = 20;
    const int BlocksKeptBehind = 10;
    const int CactusFromSegment = 15;
    const float PatternOdds = 0.3f;
    const float MusicLowPassLimit = 0.1f;

    /// <summary>
    /// One danger each: the run stops before it until the player taps (one tutorial step each).
    /// </summary>
    static readonly PatternDef[] TutorialPatterns =
    {
        new PatternDef(0, new[] { BlockType.block, BlockType.empty, BlockType.block }),
        new PatternDef(0, new[] { BlockType.block, BlockType.spikes, BlockType.block }),
        new PatternDef(0, new[] { BlockType.block, BlockType.empty, BlockType.empty, BlockType.block }),
    };

    static readonly PatternDef[] Patterns =
    {
        new PatternDef(3, new[] { BlockType.block, BlockType.sawBlock, BlockType.block }),
        new PatternDef(6, new[] { BlockType.block, BlockType.fallingBlock, BlockType.block, BlockType.fallingBlock, BlockType.block }),
        new PatternDef(10, new[] { BlockType.block, BlockType.empty, BlockType.empty, BlockType.block, BlockType.sawBlock, BlockType.block }),
        new PatternDef(15, new[] { BlockType.block, BlockType.spikes, BlockType.block, BlockType.empty, BlockType.empty, BlockType.block }),
    };

    List<LevelSegment> _segments = new List<LevelSegment>();
    List<LevelBlock> _track = new List<LevelBlock>();
    int _firstShownSegment;
    int _nextSegmentToCount;
    GameObject _character;
    int _position;
    int _lastSafePosition;
    int _airSteps;
    float _stepTimer;
    bool _running;
    bool _paused;
    bool _tutorial;
    bool _waitingTutorialTap;
    int _tutorialStep;
    LevelSegment _lastTutorialSegment;

    /// <summary>
    /// Segments passed in the current run.
    /// </summary>
    public long Score { get; private set; }

    GameViewScript GameView
    {
        get { return GameManager.Instance.GameView; }
    }

    GameConfig Config
    {
        get { return LocalRegistryManager.GetLocalRegistry().Config; }
    }

    public void StartPlay()
    {
        BuildLevel(GameManager.Instance.TutorialModeIsOn);
        Score = 0;
        ScoreText.text = Score.ToString();
        _paused = false;
        _running = true;
    }

    /// <summary>
    /// Lays a new track (a straight start, the tutorial patterns when asked, then random segments
    /// and patterns) and puts the selected character on its first block. The run does not move
    /// until StartPlay.
    /// </summary>
    public void BuildLevel(bool tutorial)
    {
        _running = false;
        foreach (LevelSegment segment in _segments)
        {
            DestroyElements(segment);
        }
        _segments.Clear();
        _track.Clear();
        _firstShownSegment = 0;
        _nextSegmentToCount = 0;
        _position = 0;
        _lastSafePosition = 0;
        _airSteps = 0;
        _stepTimer = 0f;
        _tutorial = tutorial;
        _tutorialStep = 0;
        _waitingTutorialTap = false;

        AddSegment(LevelSegment.GenerateStraight(StartLength));
        if (tutorial)
        {
            foreach (PatternDef pattern in TutorialPatterns)
            {
                AddSegment(LevelSegment.GenerateNew(pattern, false, true));
            }
        }
        _lastTutorialSegment = tutorial ? _segments[_segments.Count - 1] : null;
        FillTrack();

        if (_character != null)
        {
            Destroy(_character);
        }
        GameObject prefab = Resources.Load<GameObject>(GameManager.Instance.GetCurrentSave().GameSave.SelectedCharacter);
        if (prefab != null)
        {
            _character = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
        }
        PlaceCharacter(0f);
    }

    public void PauseGameplay()
    {
        _paused = true;
    }

    public void ResumeGameplay()
    {
        _paused = false;
        if (_waitingTutorialTap)
        {
            GameView.ResumeTutorial();
        }
    }

    /// <summary>
    /// Goes on after a continue; RestorePlayerOnTrack has put the character back first.
    /// </summary>
    public void Resume()
    {
        _paused = false;
        _stepTimer = 0f;
        _running = true;
    }

    public bool CanAutoPauseGame()
    {
        return _running && !_paused;
    }

    public void RestorePlayerOnTrack()
    {
        _position = _lastSafePosition;
        _airSteps = 0;
        _stepTimer = 0f;
        PlaceCharacter(0f);
    }

    public void FadeMusicFrequency(bool fadeOut, float duration)
    {
        SoundManager.instance.FadeMusicLowPass(fadeOut ? MusicLowPassLimit : 1f, duration);
    }

    void Update()
    {
        if (!_running || _paused)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Jump();
        }
        if (_waitingTutorialTap)
        {
            return;
        }
        _stepTimer += Time.deltaTime;
        while (_running && !_waitingTutorialTap && _stepTimer >= StepDuration)
        {
            _stepTimer -= StepDuration;
            Step();
        }
    }

    /// <summary>
    /// Takes off from the current block. With a danger right ahead the landing follows
    /// leapDistance: from a take-off block the leap ends leap blocks past the danger, from a block
    /// that is no take-off point (slow) one block less. Otherwise it is a one-block hop.
    /// </summary>
    void Jump()
    {
        if (_airSteps > 0)
        {
            return;
        }
        LevelBlock next = _track[_position + 1];
        int idx = _position + 1 - (int)next.Segment.StartPosition.x;
        int length = 1;
        if (!next.Segment.IsSafelyWalkable(idx, false))
        {
            int leap = next.Segment.leapDistance(idx);
            int landing = leap < 0 ? idx + 1 : idx + leap - (next.Segment.IsSafelyWalkable(idx - 1, true) ? 0 : 1);
            length = landing - idx + 1;
        }
        _airSteps = length;
        if (_waitingTutorialTap)
        {
            _waitingTutorialTap = false;
            _tutorialStep++;
            GameView.HideTutoHand();
        }
        PlaceCharacter(0f);
    }

    void Step()
    {
        _position++;
        LevelBlock block = _track[_position];
        CollectCoin(block);
        if (_airSteps > 0)
        {
            _airSteps--;
        }
        if (_airSteps == 0)
        {
            if (IsDeadly(block))
            {
                EndRun(block);
                return;
            }
            _lastSafePosition = _position;
            if (block.Type == BlockType.slow)
            {
                _stepTimer -= StepDuration;
            }
        }
        PlaceCharacter(0f);
        CountPassedSegments();
        FillTrack();
        if (_tutorial && _airSteps == 0 && IsDeadly(_track[_position + 1]))
        {
            _waitingTutorialTap = true;
            GameView.ShowTutoStep(_tutorialStep);
        }
    }

    static bool IsDeadly(LevelBlock block)
    {
        return block.IsEmptyOrFalling || block.Cactus || block.Type == BlockType.spikes
            || block.Type == BlockType.sawBlock || block.Type == BlockType.sawStairs;
    }

    void EndRun(LevelBlock block)
    {
        _running = false;
        if (block.Type == BlockType.spikes)
        {
            block.RaiseSpikes();
        }
        PlaceCharacter(block.IsEmptyOrFalling ? -1f : 0f);
        Debug.Log("Run ended on " + (block.Cactus ? "cactus" : block.Type.ToString()) + ", score " + Score);
        GameView.PrepareEndGame(Score >= Config.MinScoreToContinue);
    }

    void CollectCoin(LevelBlock block)
    {
        CoinBonusBehaviour coin = block.AssociatedBlock.GetComponentInChildren<CoinBonusBehaviour>();
        if (coin == null)
        {
            return;
        }
        block.Segment.Coins.Remove(coin.gameObject);
        coin.Disable();
        HyperCubeGameSaveContainer save = GameManager.Instance.GetCurrentSave();
        save.CurrencyAmount = save.CurrencyAmount + 1;
        GameManager.Instance.UpdateCurrencyDisplay();
    }

    void CountPassedSegments()
    {
        while (_nextSegmentToCount < _segments.Count && _segments[_nextSegmentToCount].EndPosition.x < _position)
        {
            LevelSegment segment = _segments[_nextSegmentToCount++];
            segment.PointCounted = true;
            Score++;
            ScoreText.text = Score.ToString();
            if (_tutorial && segment == _lastTutorialSegment)
            {
                _tutorial = false;
                GameView.CompleteTutorial();
            }
        }
    }

    /// <summary>
    /// Keeps BlocksAhead blocks laid in front of the character and drops the objects of segments
    /// left more than BlocksKeptBehind blocks behind.
    /// </summary>
    void FillTrack()
    {
        while (_track.Count < _position + BlocksAhead)
        {
            AddSegment(NewSegment(_segments.Count));
        }
        while (_segments[_firstShownSegment].EndPosition.x < _position - BlocksKeptBehind)
        {
            DestroyElements(_segments[_firstShownSegment++]);
        }
    }

    LevelSegment NewSegment(int index)
    {
        bool cactus = index >= CactusFromSegment;
        List<PatternDef> patterns = new List<PatternDef>();
        foreach (PatternDef pattern in Patterns)
        {
            if (pattern.AppearAt <= index)
            {
                patterns.Add(pattern);
            }
        }
        if (patterns.Count > 0 && Random.value < PatternOdds)
        {
            return LevelSegment.GenerateNew(patterns[Random.Range(0, patterns.Count)], cactus);
        }
        return LevelSegment.GenerateNew(MinSegmentLength, MaxSegmentLength, false, cactus);
    }

    /// <summary>
    /// Places the segment after the last one, one object per block (with a saw or cactus child
    /// where it has one) and a coin on the last block of every CoinsSegmentRate-th segment.
    /// </summary>
    void AddSegment(LevelSegment segment)
    {
        int start = _track.Count;
        segment.StartPosition = new Vector3(start, 0f, 0f);
        segment.EndPosition = new Vector3(start + segment.Blocks.Length - 1, 0f, 0f);
        for (int i = 0; i < segment.Blocks.Length; i++)
        {
            LevelBlock block = segment.Blocks[i];
            GameObject blockObject = new GameObject(block.Type.ToString());
            blockObject.transform.SetParent(transform, false);
            blockObject.transform.localPosition = new Vector3(start + i, 0f, 0f);
            blockObject.AddComponent<BlockScript>().Block = block;
            block.AssociatedBlock = blockObject;
            segment.Elements.Add(blockObject);
            if (block.Type == BlockType.sawBlock || block.Type == BlockType.sawStairs)
            {
                segment.Saws.Add(AddChild(blockObject, "Saw"));
            }
            if (block.Cactus)
            {
                segment.Cactus.Add(AddChild(blockObject, "Cactus"));
            }
            _track.Add(block);
        }
        int rate = Config.CoinsSegmentRate;
        if (rate > 0 && _segments.Count > 0 && _segments.Count % rate == 0)
        {
            GameObject coin = AddChild(segment.Blocks[segment.Blocks.Length - 1].AssociatedBlock, "Coin");
            coin.AddComponent<CoinBonusBehaviour>();
            segment.Coins.Add(coin);
        }
        _segments.Add(segment);
    }

    static GameObject AddChild(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = Vector3.up;
        return child;
    }

    static void DestroyElements(LevelSegment segment)
    {
        foreach (GameObject element in segment.Elements)
        {
            Destroy(element);
        }
        segment.Elements.Clear();
        segment.Saws.Clear();
        segment.Coins.Clear();
        segment.Cactus.Clear();
    }

    /// <summary>
    /// The character stands at its block, one unit up while in the air, or at y when it falls.
    /// </summary>
    void PlaceCharacter(float y)
    {
        if (_character != null)
        {
            _character.transform.localPosition = new Vector3(_position, _airSteps > 0 ? 1f : y, 0f);
        }
    }
}
