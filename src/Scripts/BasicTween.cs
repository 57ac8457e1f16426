using UnityEngine;

/// <summary>
/// Standalone float tween not tied to a component. The caller must call Update every frame and use
/// the returned value.
/// </summary>
public class BasicTween: EventDispatcher {
    private EaseFuntion _ease;

    private float _time;
    private float _from;
    private float _to;
    private float _duration;
    private float _fuse;
    private float _value;
    private float _range;
    private bool _complete;

	/// <summary>
	/// Initializes a new instance of the <see cref="BasicTween"/> class with specified start and end values, a duration, an ease function and an optional start delay.
	/// </summary>
	/// <param name='from'>
	/// <see cref="float"/> number value to start from
	/// </param>
	/// <param name='to'>
	/// <see cref="float"/> number value to end at
	/// </param>
	/// <param name='duration'>
	/// <see cref="float"/> time in seconds animation should take
	/// </param>
	/// <param name='ease'>
	/// <see cref="EaseFuntion"/> to be used
	/// </param>
	/// <param name='fuse'>
	/// <see cref="float"/> time to wait before animation is started
	/// </param>
	public BasicTween(float from, float to, float duration, EaseFuntion ease, float fuse = 0) {
		_time = 0;
		_from = from;
		_to = to;
		_duration = duration;
		_value = _from;
		_fuse = fuse;
		_range = _to - _from;
		_ease = ease;
		_complete = false;
	}

	/// <summary>
	/// Reset this tween instance (can then be restarted)
	/// </summary>
	public void Reset() {
		_time = 0;
		_value = _from;
		_complete = false;
	}

	/// <summary>
	/// Updates the animation tick, this needs to be called on Update.
	/// </summary>
	/// <returns>
	/// The <see cref="System.Single"/> value
	/// </returns>
	public float Update() {

		if (_complete) {
			_value = to;
			return _value;
		}

		// While the fuse burns, the value stays at from and elapsed time does not advance.
		if (_fuse > 0){
			_fuse -= Time.deltaTime;
			_value = from;
			return _value;
		}

		// Ease is evaluated before _time advances. So the first active frame returns from, and the
		// completing frame returns the value for the previous time rather than to.
		float ease = _ease(_time,0,1,_duration);

		_value = ease * _range + from;

		_time += Time.deltaTime;

		if (_time >= _duration) {
            _complete = true;
            // COMPLETE is dispatched only once; later calls take the early return and yield to.
            DispatchEvent(COMPLETE);
		}

		return _value;
	}

    /**
	 * Getters
	 */
    public float value {
        get { return _value; }
    }

    public float duration {
        get { return _duration; }
    }

    public float from {
        get { return _from; }
    }

    public float to {
        get { return _to; }
    }

    public bool HasStarted {
        get {
            if (_fuse > 0) return false;
            return true;
        }
    }

    public bool IsComplete {
        get {
            if (_time >= _duration) return true;
            return false;
        }
    }
}
