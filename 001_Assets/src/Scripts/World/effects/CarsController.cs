/*
 * Moves decorative cars around closed tracks. For each child Track, CarsController spawns
 * carsNumber lead cars, plus one row of trailing vagons per vagon prefab, each pushed by the car
 * ahead. A Car stores its progress as a distance along its track. On each FixedUpdate, a lead car
 * advances, repositions and asks the controller whether it is blocked, undoing the step if so;
 * pushed cars simply follow their pusher.
 */
using System;
using UnityEngine;

public class Car : MonoBehaviour
{
	/// <summary>
	/// Progress minus the part spent waiting at a point; collision checks compare cars by this
	/// value.
	/// </summary>
	public float distancePassedWOWaited
	{
		get
		{
			return this._distancePassed - this._distanceWaited;
		}
	}

	public Track track
	{
		get
		{
			return this._track;
		}
	}

	public Bounds SensorBounds
	{
		get
		{
			return this._sensorBounds;
		}
	}

	public Bounds SelfBounds
	{
		get
		{
			return this._bounds;
		}
	}

	private void Awake()
	{
		this._transform = base.transform;
		this.CalculateBounds();
	}

	private void Start()
	{
		if (this._pusher == null)
		{
			bool placed = false;
			// Lead cars try random positions until one does not collide, while pushed cars are
			// placed by FixedUpdate. Clearing _oldPoint makes the first UpdatePosition snap the
			// heading instead of turning to it.
			while (!placed || this._controller.IsCollision(this))
			{
				this._distancePassed = UnityEngine.Random.Range(0f, this._track.totalDistance);
				this._oldPoint = null;
				this.UpdatePosition();
				base.gameObject.SetActiveRecursively(true);
				placed = true;
			}
		}
	}

	public void Init(Track track, CarsController controller, Car pusher)
	{
		this._track = track;
		this._controller = controller;
		this._transform.parent = controller.transform;
		this._transform.localScale = Vector3.one * this._controller.carsScale;
		this._speed = this._controller.carsSpeed;
		this._turnSpeed = this._controller.carsTurnSpeed;
		this._pusher = pusher;
	}

	private void FixedUpdate()
	{
		this._oldDistance = this._distancePassed;
		if (this._pusher == null)
		{
			// While the ramp timer t runs, speed is scaled by (1 - 0.6 t) / _fullSpeedDelay; with
			// the default delay of 1, t = 1 gives 0.4 and t = 0.5 gives 0.7.
			this._distancePassed += Time.fixedDeltaTime * this._speed * ((this._timeTillFullSpeed <= 0f) ? 1f : ((1f - this._timeTillFullSpeed * 0.6f) / this._fullSpeedDelay));
		}
		else
		{
			// Pushed cars trail their pusher by a fixed 21 units and skip collision checks.
			this._distancePassed = this._pusher._distancePassed - 21f;
		}
		if (this._distancePassed > this._track.totalDistance)
		{
			this._distancePassed -= this._track.totalDistance;
		}
		else if (this._distancePassed < 0f)
		{
			this._distancePassed += this._track.totalDistance;
		}
		this.UpdatePosition();
		if (this._pusher == null && this._controller.IsCollision(this))
		{
			// A blocked step is undone and the ramp restarts, so the car creeps forward once the
			// way clears.
			this._distancePassed = this._oldDistance;
			this._timeTillFullSpeed = this._fullSpeedDelay;
			this.UpdatePosition();
		}
		if (this._timeTillFullSpeed > 0f)
		{
			this._timeTillFullSpeed -= Time.fixedDeltaTime;
		}
	}

	private void UpdatePosition()
	{
		// Walks the loop segment by segment, where each segment covers the next point's
		// distanceToPrev plus its waitTime. For example, with a segment length of 10 and a wait of
		// 2, a distance of 11 parks the car at the point with _distanceWaited of 1, while a
		// distance of 5 puts it halfway along.
		float distance = this._distancePassed;
		this._distanceWaited = 0f;
		for (int i = 0; i < this._track.trackPoints.Length; i++)
		{
			TrackPoint point = this._track.trackPoints[i];
			TrackPoint nextPoint = this._track.trackPoints[(i >= this._track.trackPoints.Length - 1) ? 0 : (i + 1)];
			if (distance > nextPoint.distanceToPrev)
			{
				if (distance > nextPoint.distanceToPrev + nextPoint.waitTime)
				{
					distance -= nextPoint.distanceToPrev + nextPoint.waitTime;
					continue;
				}
				this._distanceWaited = distance - nextPoint.distanceToPrev;
				return;
			}
			else
			{
				float t = distance / nextPoint.distanceToPrev;
				this._transform.position = point.position + (nextPoint.position - point.position) * t;
				// On entering a new segment, LookAt computes the target heading and the old
				// rotation is put back, so the Lerp below turns the car gradually; each corner
				// also restarts the speed ramp.
				if (this._oldPoint != nextPoint || this._oldPoint == null)
				{
					this._oldRotation = this._transform.rotation;
					this._transform.LookAt(nextPoint.position, Vector3.up);
					this._targetRotation = this._transform.rotation;
					if (this._oldPoint != null)
					{
						this._transform.rotation = this._oldRotation;
					}
					else
					{
						this._oldRotation = this._transform.rotation;
					}
					this._timeTillFullSpeed = this._fullSpeedDelay;
				}
				this._transform.rotation = Quaternion.Lerp(this._transform.rotation, this._targetRotation, Mathf.Clamp01(this._turnSpeed * Time.fixedDeltaTime));
				this.CalculateBounds();
				this._oldPoint = nextPoint;
				break;
			}
		}
	}

	private void CalculateBounds()
	{
		// The inspector boxes are local: the center goes through the transform, and the size is
		// scaled by localScale.x alone, treating scale as uniform; rotation does not change the
		// box.
		this._bounds = this.bounds;
		this._bounds.center = this._transform.TransformPoint(this.bounds.center);
		this._bounds.size = this.bounds.size * this._transform.localScale.x;
		this._sensorBounds = this.sensorBounds;
		this._sensorBounds.center = this._transform.TransformPoint(this.sensorBounds.center);
		this._sensorBounds.size = this._sensorBounds.size * this._transform.localScale.x;
	}

	public Bounds bounds;

	public Bounds sensorBounds;

	/// <summary>
	/// The car currently blocking this one, and how much its box overlaps this car's sensor;
	/// IsCollision reads both to follow chains of blocked cars.
	/// </summary>
	public Car stopReason;

	public float reasonInterSectionArea;

	public bool checkFlag;

	private Car _pusher;

	private float _speed = 10f;

	private float _turnSpeed = 1f;

	private float _fullSpeedDelay = 1f;

	private CarsController _controller;

	private float _distancePassed;

	private float _distanceWaited;

	private Track _track;

	private Transform _transform;

	private float _oldDistance;

	private float _timeTillFullSpeed;

	private Quaternion _oldRotation;

	private Quaternion _targetRotation;

	private TrackPoint _oldPoint;

	private Bounds _bounds;

	private Bounds _sensorBounds;
}

public class CarsController : MonoBehaviour
{
	private void Start()
	{
		Track[] tracks = base.gameObject.GetComponentsInChildren<Track>();
		this._cars = new Car[this.carsNumber * tracks.Length];
		this._vagons = new Car[this.carsNumber * this.vagonPrefabs.Length * tracks.Length];
		for (int i = 0; i < tracks.Length; i++)
		{
			for (int j = 0; j < this.carsNumber; j++)
			{
				int carIndex = j + i * this.carsNumber;
				this._cars[carIndex] = (UnityEngine.Object.Instantiate(this.carPrefabs[UnityEngine.Random.Range(0, this.carPrefabs.Length)]) as Car);
				this._cars[carIndex].Init(tracks[i], this, null);
				this._cars[carIndex].name = "Car" + carIndex;
			}
			// Vagons fill one row of carsNumber per prefab. With 10 cars and two prefabs, k = 0 to
			// 9 use prefab 0 and are pushed by the cars, while k = 10 to 19 use prefab 1 and are
			// pushed by the vagon ten places earlier.
			for (int k = 0; k < this.carsNumber * this.vagonPrefabs.Length; k++)
			{
				int vagonIndex = k + i * this.carsNumber * this.vagonPrefabs.Length;
				this._vagons[vagonIndex] = (UnityEngine.Object.Instantiate(this.vagonPrefabs[k / this.carsNumber]) as Car);
				this._vagons[vagonIndex].Init(tracks[i], this, (k >= this.carsNumber) ? this._vagons[vagonIndex - this.carsNumber] : this._cars[k + i * this.carsNumber]);
				this._vagons[vagonIndex].name = "Vagon" + vagonIndex;
			}
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Overlap area in the X-Z plane: sorting the four edges on each axis leaves the overlap
	/// between the middle two, so x spans of 0 to 4 and 2 to 6 sort to 0, 2, 4, 6 and give a width
	/// of 2.
	/// </summary>
	public static float GetIntersectionArea(Bounds a, Bounds b)
	{
		if (!a.Intersects(b))
		{
			return 0f;
		}
		float[] xs = new float[]
		{
			a.min.x,
			a.max.x,
			b.min.x,
			b.max.x
		};
		Array.Sort<float>(xs);
		float[] zs = new float[]
		{
			a.min.z,
			a.max.z,
			b.min.z,
			b.max.z
		};
		Array.Sort<float>(zs);
		return (zs[2] - zs[1]) * (xs[2] - xs[1]);
	}

	public bool IsCollision(Car car)
	{
		Car nearest = null;
		// Only lead cars are in _cars, so vagons never count as blockers here.
		for (int i = 0; i < this._cars.Length; i++)
		{
			Car other = this._cars[i];
			// With no minimum interval, the blocker is chosen by box overlap with this car's
			// sensor, keeping the smallest overlap area; otherwise it is the closest car ahead on
			// the same track within carsMinInterval.
			if (this.carsMinInterval == 0f)
			{
				if (other != car)
				{
					if (other.SelfBounds.Intersects(car.SensorBounds))
					{
						if (nearest == null || CarsController.GetIntersectionArea(other.SelfBounds, car.SensorBounds) < CarsController.GetIntersectionArea(nearest.SelfBounds, car.SensorBounds))
						{
							nearest = other;
						}
					}
				}
			}
			else if (other != car && car.track == other.track && Mathf.Repeat(other.distancePassedWOWaited - car.distancePassedWOWaited, car.track.totalDistance) < this.carsMinInterval && (nearest == null || Mathf.Repeat(other.distancePassedWOWaited - car.distancePassedWOWaited, car.track.totalDistance) < Mathf.Repeat(nearest.distancePassedWOWaited - car.distancePassedWOWaited, car.track.totalDistance)))
			{
				// The gap ahead wraps with Mathf.Repeat, so on a track of length 100, cars at 95
				// and at 3 are 8 apart.
				nearest = other;
			}
		}
		car.stopReason = null;
		car.reasonInterSectionArea = 0f;
		if (nearest)
		{
			car.stopReason = nearest;
			car.reasonInterSectionArea = CarsController.GetIntersectionArea(nearest.SelfBounds, car.SensorBounds);
			if (this.carsMinInterval != 0f)
			{
				return true;
			}
			// Follows the chain of blockers from the nearest car, with checkFlag stopping loops
			// that do not include this car. If the chain returns to this car, the cars block each
			// other, and this car is let through when its overlap is smaller than minArea.
			Car reason = nearest.stopReason;
			float minArea = nearest.reasonInterSectionArea;
			while (reason != null && reason != car && !reason.checkFlag)
			{
				reason.checkFlag = true;
				reason = reason.stopReason;
				if (minArea > nearest.reasonInterSectionArea)
				{
					minArea = nearest.reasonInterSectionArea;
				}
			}
			// The flags are cleared so the next call starts fresh.
			for (int j = 0; j < this._cars.Length; j++)
			{
				this._cars[j].checkFlag = false;
			}
			if (reason == car && car.reasonInterSectionArea < minArea)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	public float carsMinInterval;

	public float carsScale = 1f;

	public float carsSpeed = 1f;

	public float carsTurnSpeed = 1f;

	public Car[] carPrefabs;

	public Car[] vagonPrefabs;

	public int carsNumber = 10;

	private Car[] _cars;

	private Car[] _vagons;
}
