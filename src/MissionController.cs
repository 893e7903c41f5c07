/*
 * Init must run before StartMission: it numbers and wires the objectives, counts the scene's
 * collectable stars and sizes the competitors' progress. Each objective's completion goes through
 * ObjectiveCompleted, which starts the next one or ends the mission. Update drives the mission
 * clock, the competitors' progress and the wing-angle check each frame. Once the mission has
 * ended, by completion or by a lost race, later completions and time-outs are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The mission of a level scene: its placements, its objectives (played in order; the children's by default),
// the mission clock, the race against competitors flying the same objectives, the wing-walker's angle limit and
// the weather options. LevelController follows its events.
public class MissionController : MonoBehaviour
{
    [Serializable]
    public class CrosswindSettings
    {
        public Transform Direction;
        public float Intensity;
    }

    [Serializable]
    public class TurbulenceSettings
    {
        public float Intensity;
    }

    [SerializeField]
    private Transform _overviewCameraPosition;

    [SerializeField]
    private Transform _airplaneSpawnPoint;

    [SerializeField]
    private AirplaneStart _airplaneStart;

    [SerializeField]
    private Transform _endCutseneCameraPosition;

    [SerializeField]
    private Transform _endCutseneStartPosition;

    [SerializeField]
    private Transform _endCutseneEndPosition;

    [SerializeField]
    private List<MissionObjective> _objectives = new List<MissionObjective>();

    [SerializeField]
    private float _missionTime;

    [SerializeField]
    private int _radarViewScale = 1;

    [SerializeField]
    private Transform[] _raceCompetitors = new Transform[0];

    [SerializeField]
    private float _competitorPassDistance = 100f;

    [SerializeField]
    private bool _isWingWalking;

    [SerializeField]
    private float _maxWingAngle = 45f;

    [SerializeField]
    private float _maxAllowedAltitude;

    [SerializeField]
    private CrosswindSettings _crosswind;

    [SerializeField]
    private TurbulenceSettings _turbulence;

    [SerializeField]
    private bool _loudWindSound;

    public event Action EventMissionCompleted;
    public event Action<MissionObjective, MissionObjective> EventObjectiveCompleted;
    public event Action<MissionObjective> EventObjectiveStarted;
    public event Action<MissionObjective> EventObjectiveTimeOut;
    public event Action EventMissionTimeOut;
    public event Action<CollectableStar> EventStarCollected;
    public event Action<int> EventObjectiveFailRace;
    public event Action<int> EventChangedRacePosition;
    public event Action EventObjectiveFailWing;

    private Airplane _airplane;
    /// <summary>
    /// True from StartMission until the mission completes or the race is lost; it gates
    /// completions, time-outs and Update.
    /// </summary>
    private bool _running;
    private int _current;
    /// <summary>
    /// For each competitor, the index of the objective it is heading for; it equals the objective
    /// count once that competitor has finished.
    /// </summary>
    private int[] _competitorNext;
    private int _racePosition;
    private bool _wingOver;

    public Transform OverviewCameraPosition { get { return _overviewCameraPosition; } }
    public Transform AirplaneSpawnPoint { get { return _airplaneSpawnPoint; } }
    public AirplaneStart AirplaneStart { get { return _airplaneStart; } }
    public Transform EndCutseneCameraPosition { get { return _endCutseneCameraPosition; } }
    public Transform EndCutseneStartPosition { get { return _endCutseneStartPosition; } }
    public Transform EndCutseneEndPosition { get { return _endCutseneEndPosition; } }
    public int RadarViewScale { get { return _radarViewScale; } }
    public bool IsTimedMission { get { return _missionTime > 0f; } }
    public float RemaningTime { get; set; }
    public bool IsRace { get { return _raceCompetitors.Length > 0; } }
    public bool IsWingWalking { get { return _isWingWalking; } }
    public float MaxWingAngle { get { return _maxWingAngle; } }
    public float MaxAllowedAltitude { get { return _maxAllowedAltitude; } }
    public bool LoudWindSound { get { return _loudWindSound; } }

    // The collectable stars the scene had when the mission began.
    public int StarCount { get; private set; }

    public CrosswindSettings Crosswind
    {
        // Null unless a direction is set and the intensity is positive, so callers can treat null
        // as no crosswind.
        get { return _crosswind != null && _crosswind.Direction != null && _crosswind.Intensity > 0f ? _crosswind : null; }
    }

    public TurbulenceSettings Turbulence
    {
        // Null when the intensity is zero or less, meaning no turbulence.
        get { return _turbulence != null && _turbulence.Intensity > 0f ? _turbulence : null; }
    }

    public List<MissionObjective> Objectives
    {
        get
        {
            // An empty serialized list is filled once from the children, inactive ones included,
            // in hierarchy order.
            if (_objectives.Count == 0)
            {
                _objectives.AddRange(GetComponentsInChildren<MissionObjective>(true));
            }

            return _objectives;
        }
    }

    public MissionObjective GetFirstObjective()
    {
        // Throws when the mission has no objectives at all.
        return Objectives[0];
    }

    public MissionObjective GetLastObjective()
    {
        return Objectives[Objectives.Count - 1];
    }

    public void Init(Airplane airplane)
    {
        _airplane = airplane;
        for (int i = 0; i < Objectives.Count; i++)
        {
            // Numbers are 1-based and follow list order.
            _objectives[i].Number = i + 1;
            _objectives[i].Init(airplane);
            _objectives[i].EventCompleted += ObjectiveCompleted;
            _objectives[i].EventTimeOut += ObjectiveTimeOut;
        }

        CollectableStar[] stars = FindObjectsOfType<CollectableStar>();
        StarCount = stars.Length;
        foreach (CollectableStar star in stars)
        {
            star.EventCollected += StarCollected;
        }

        // Each competitor starts out heading for the first objective; its index advances in
        // Update.
        _competitorNext = new int[_raceCompetitors.Length];
    }

    public void StartMission()
    {
        _running = true;
        _current = 0;
        _racePosition = 0;
        // With a mission time of zero, IsTimedMission is false and the clock never runs.
        RemaningTime = _missionTime;
        StartObjective(GetFirstObjective());
    }

    private void StartObjective(MissionObjective objective)
    {
        objective.Activate();
        if (EventObjectiveStarted != null)
        {
            EventObjectiveStarted(objective);
        }
    }

    private void ObjectiveCompleted(MissionObjective objective)
    {
        if (!_running)
        {
            return;
        }

        // _objectives is already filled here, because Init read Objectives.
        int index = _objectives.IndexOf(objective);
        MissionObjective next = index + 1 < _objectives.Count ? _objectives[index + 1] : null;
        // Finishing the last objective behind any competitor fails the race instead of completing
        // the mission; the place is sent with the event.
        if (next == null && IsRace && RacePosition() > 1)
        {
            _running = false;
            if (EventObjectiveFailRace != null)
            {
                EventObjectiveFailRace(RacePosition());
            }

            return;
        }

        if (EventObjectiveCompleted != null)
        {
            // Raised before the next objective starts; next is null when this was the last one.
            EventObjectiveCompleted(objective, next);
        }

        if (next != null)
        {
            _current = index + 1;
            StartObjective(next);
        }
        else
        {
            _running = false;
            if (EventMissionCompleted != null)
            {
                EventMissionCompleted();
            }
        }
    }

    private void ObjectiveTimeOut(MissionObjective objective)
    {
        // Time-outs that arrive after the mission has ended are dropped.
        if (_running && EventObjectiveTimeOut != null)
        {
            EventObjectiveTimeOut(objective);
        }
    }

    private void StarCollected(CollectableStar star)
    {
        if (EventStarCollected != null)
        {
            EventStarCollected(star);
        }
    }

    // 1 + the competitors further along the objectives than the airplane (a finished one is always further).
    private int RacePosition()
    {
        // The airplane and the competitors are scored on the same scale, so a competitor past two
        // objectives beats an airplane still heading for its second.
        float progress = Progress(_current, _airplane.Position);
        int position = 1;
        for (int i = 0; i < _raceCompetitors.Length; i++)
        {
            if (Progress(_competitorNext[i], _raceCompetitors[i].position) > progress)
            {
                position++;
            }
        }

        return position;
    }

    // The objectives passed, plus a fraction that grows as the next one comes near.
    private float Progress(int next, Vector3 position)
    {
        // Past the last objective the score is the objective count; for example, heading for
        // objective 2 at 99 m gives 2 + 1/100 = 2.01, and at 0 m it reaches 3.
        if (next >= _objectives.Count)
        {
            return _objectives.Count;
        }

        return next + 1f / (1f + Vector3.Distance(position, _objectives[next].transform.position));
    }

    private void Update()
    {
        // Nothing runs while the game is paused (pause, fail and level-up screens).
        if (!_running || GameTime.DeltaTime <= 0f || _airplane.GetCurrentState() == Airplane.State.Crashed)
        {
            return;
        }

        // The clock only counts down while positive, so the time-out event fires once and the time
        // is clamped to zero.
        if (IsTimedMission && RemaningTime > 0f && (RemaningTime -= GameTime.DeltaTime) <= 0f)
        {
            RemaningTime = 0f;
            if (EventMissionTimeOut != null)
            {
                EventMissionTimeOut();
            }
        }

        if (IsRace)
        {
            for (int i = 0; i < _raceCompetitors.Length; i++)
            {
                int next = _competitorNext[i];
                // A competitor passes an objective by coming within the pass distance, moving on
                // at most one objective per frame.
                if (next < _objectives.Count && Vector3.Distance(_raceCompetitors[i].position, _objectives[next].transform.position) < _competitorPassDistance)
                {
                    _competitorNext[i]++;
                }
            }

            int position = RacePosition();
            // _racePosition starts at 0, so the first racing frame always reports the position.
            if (position != _racePosition)
            {
                _racePosition = position;
                if (EventChangedRacePosition != null)
                {
                    EventChangedRacePosition(position);
                }
            }
        }

        if (_isWingWalking)
        {
            // DeltaAngle maps the roll to -180..180, so a roll of 350 degrees counts as 10 and
            // stays within a 45 degree limit.
            bool over = Mathf.Abs(Mathf.DeltaAngle(0f, _airplane.transform.eulerAngles.z)) > _maxWingAngle;
            // Fires only when the angle first goes over the limit, not on every frame it stays
            // over.
            if (over && !_wingOver && EventObjectiveFailWing != null)
            {
                EventObjectiveFailWing();
            }

            _wingOver = over;
        }
    }
}
