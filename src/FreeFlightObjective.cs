/*
 * Base for free-flight objectives. It holds the mission spot, icon, optional time limit and
 * progress counts, and exposes completion and progress events. Subclasses report progress through
 * SetProgress and finish through NotifyCompleted, which raises CompletedEvent at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class FreeFlightObjective {
	public Action CompletedEvent;
    public Action<int, int> ProgressEvent;
    public Action<int> ProgressPrepareEvent;

	protected MissionSpot _currentMissionSpot;

	private float _time;
    private int _progressTotal;
    private int _progressParcial;
    private int _requiredStars;

    private bool _started;

	private Texture2D _icon;

	public int Number {
		get;
		private set;
	}
	
	private bool _completed;

	//		Methods
	public FreeFlightObjective( MissionSpot missionSpot, int progressTotal, Texture2D icon ) {
		this._currentMissionSpot = missionSpot;
		this._progressTotal = progressTotal;
        this._icon = icon;
		// Random id in 0..Int32.MaxValue-1, because integer Range excludes its max.
		Number = UnityEngine.Random.Range( 0, Int32.MaxValue );
		_completed = false;
	}

	/// <summary>
	/// Leaves the progress total at 0, so IsProgressMission is false.
	/// </summary>
	public FreeFlightObjective( MissionSpot missionSpot, Texture2D icon ) {
		this._currentMissionSpot = missionSpot;
		this._icon = icon;
		Number = UnityEngine.Random.Range( 0, Int32.MaxValue );
	}

    /// <summary>
    /// ObjectiveTime stays 0 unless set here; the mission button hides its timer when the time is
    /// not positive.
    /// </summary>
    public void SetTime(float time) {
        _time = time;
    }

    protected bool Started
    {
        get { return _started; }
    }

    public float ObjectiveTime {
        get { return _time; }
    }

    public int ProgressTotal {
        get { return _progressTotal; }
    }

    public int ProgressPartial {
        get { return _progressParcial; }
    }

    public bool IsProgressMission {
        get { return _progressTotal > 0; }
    }

    public Texture2D Icon {
        get { return _icon; }
    }

    public MissionSpot MissionSpot {
        get { return _currentMissionSpot; }
    }

    public virtual void Start() {
        _started = true;
    }

    public virtual void Stop() {
        _started = false;
    }

	public virtual bool IsAirplaneAble () {
		return true;
	}

    public abstract string GetDescription();
    public abstract int GetReward();
    public abstract float GetTravelDistance();
    public abstract Vector3 MapPosition();
    public abstract System.Collections.Generic.List<RadioMsg> RadioMessages();

    protected void NotifyCompleted() {
        // The completed flag is set only when a listener exists, so a completion raised before
        // anyone subscribes can still fire later.
        if (CompletedEvent != null && !_completed) {
            CompletedEvent();
			_completed = true;
        }
    }

    protected void SetProgress(int parcial) {
        _progressParcial = parcial;
        if (ProgressEvent != null) {
            ProgressEvent(_progressParcial, _progressTotal);
        }

        // With a total of 3, SetProgress(3) reports (3, 3) and then completes; with a total of 0,
        // any call completes.
        if (_progressParcial >= _progressTotal) {
            NotifyCompleted();
        }
    }

    protected void ProgressPrepare(int amount) {
        if (ProgressPrepareEvent != null) {
            ProgressPrepareEvent(amount);
        }
    }
}
