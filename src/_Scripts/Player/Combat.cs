/*
 * Base for any object that fires bullets. Each Shot checks its owner's cooldown and its own ammo,
 * calls one of three spawn patterns on the owner, then spends one ammo unless it is infinite.
 * Every pattern restarts a shared Stopwatch, so the rateOfFire delay applies across all shots of
 * one Combat. Initialize links each Shot to its owner and fills its ammo; Awake runs it for the
 * serialized list and AddShot runs it for later ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public abstract class Combat : MonoBehaviour 
{
	/// <summary>
	/// A configured attack. Its ammo and bullet sprite are set only by Initialize, so a Shot built
	/// by the constructor or by Clone holds zero ammo until Initialize or RefillAmmo runs.
	/// </summary>
	[Serializable]
	public class Shot
	{
		public enum ShotType
		{
			Normal,
			Explosion,
			Buckshot
		}

		public ShotType type;
		
		[Tooltip("How many bullets to shoot whenever this shot is called. If the type is Normal, then this doesn't apply.")]
		public int numBulletsToShoot;
		
		[Tooltip("The maximum ammo of this shot that can be carried. A value of -1 means infinite ammo.")]
		public int maxAmmo;

		public GameObject bulletPrefab;
		
		[Tooltip("The icon that represents this shot. If it's the same as the bullet prefab's sprite, don't set this.")]
		public Sprite icon;
		
		[Tooltip("Whether the bullet shoots out of the back of the ship instead of the front.")]
		public bool shootsBackwards;

		private int ammo;
		private Sprite bulletSprite;

		public Shot(ShotType type, int numBulletsToShoot, int maxAmmo, GameObject bulletPrefab, Sprite icon, bool shootsBackwards, Combat combat)
		{
			this.type = type;
			this.numBulletsToShoot = numBulletsToShoot;
			this.maxAmmo = maxAmmo;
			this.bulletPrefab = bulletPrefab;
			this.icon = icon;
			this.shootsBackwards = shootsBackwards;
			this.Combat = combat;
		}

		public int Ammo { get { return ammo; } }
		public Sprite Sprite { get { return bulletSprite; } }
		public bool IsInfinite { get { return maxAmmo == -1; } }
		public Combat Combat { get; private set; }

		public void Initialize(Combat combatScript)
		{
			ammo = maxAmmo;
			Combat = combatScript;
			bulletSprite = bulletPrefab.GetComponent<SpriteRenderer>().sprite;
		}

		public void RefillAmmo()
		{
			ammo = maxAmmo;
		}

		/// <summary>
		/// Amounts below 1 are ignored, and the total is capped at maxAmmo: with maxAmmo 10 and
		/// ammo 8, giving 5 ends at 10. An infinite shot holds -1, so -1 + 5 = 4 is capped back to
		/// -1.
		/// </summary>
		public void GiveAmmo(int amount)
		{
			if (amount < 1)
			{
				return;
			}

			ammo += amount;

			if (ammo > maxAmmo)
			{
				ammo = maxAmmo;
			}
		}

		/// <summary>
		/// Shoots out a bullet of this shot's type.
		/// </summary>
		/// <returns>Whether a bullet was able to be shot.</returns>
		public bool Shoot()
		{
			if (Combat != null)
			{
				if (Combat.CanShoot)
				{
					// Infinite shots hold -1 after Initialize, which is why -1 passes alongside
					// any positive count.
					if (ammo > 0 || ammo == -1)
					{
						switch (type)
						{
							case ShotType.Normal:
								Combat.NormalShot(bulletPrefab, shootsBackwards);
								break;
							case ShotType.Explosion:
								Combat.ExplosionShot(numBulletsToShoot, bulletPrefab, shootsBackwards);
								break;
							case ShotType.Buckshot:
								Combat.Buckshot(numBulletsToShoot, bulletPrefab, shootsBackwards);
								break;
							default:
								break;
						}

						ammo -= maxAmmo == -1 ? 0 : 1;
						
						return true;
					}
				}

				return false;
			}

			return false;
		}

		public static Shot Clone(Shot s)
		{
			return new Shot(s.type, s.numBulletsToShoot, s.maxAmmo, s.bulletPrefab, s.icon, s.shootsBackwards, s.Combat);
		}
	}

	public List<Shot> shots;

	[Tooltip("How long the combatant has to wait, in seconds, between shots.")]
	public float rateOfFire;

	private Stopwatch fireTimer;

	public Actor Actor { get; private set; }

	/// <summary>
	/// Shots are addressed by list position; each getter returns null when the list is null or too
	/// short.
	/// </summary>
	public Shot PrimaryShot
	{
		get { return shots?.Count > 0 ? shots[0] : null; }
	}

	public Shot SecondaryShot
	{
		get { return shots?.Count > 1 ? shots[1] : null; }
	}

	public Shot TertiaryShot
	{
		get { return shots?.Count > 2 ? shots[2] : null; }
	}

	public Shot QuaternaryShot
	{
		get { return shots?.Count > 3 ? shots[3] : null; }
	}

	public List<Shot> Shots { get { return shots; } }

	/// <summary>
	/// Gets a value indicating whether this <see cref="Combat"/> can shoot.
	/// </summary>
	/// <value><c>true</c> if this instance can shoot; otherwise, <c>false</c>.</value>
	public virtual bool CanShoot
	{
		// The stopwatch starts in Awake and restarts after every shot, so with rateOfFire 0.25 a
		// new shot is allowed a quarter second after the last one.
		get { return fireTimer.Elapsed.TotalSeconds >= rateOfFire; }
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		Actor = GetComponent<Actor>();
		fireTimer = new Stopwatch();
		fireTimer.Start();

		foreach (Shot s in shots)
		{
			s.Initialize(this);
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected virtual void Start()
	{
	}

	// "shootsBackwards" will be true if the bullet should be shot out of the back of the unit.
	public virtual void NormalShot(GameObject bulletPrefab, bool shootsBackwards)
	{
		// The bullet takes the object's z rotation, turned 180 degrees for backwards shots. It
		// spawns at the sprite tip along the local up axis, or mirrored behind the object when
		// firing backwards.
		Quaternion direction = Quaternion.AngleAxis(transform.localEulerAngles.z - (shootsBackwards ? 180 : 0), Vector3.forward);
		Vector3 spawnPos = this.transform.position + transform.up * (shootsBackwards ? -Actor.PositionOfSpriteTip.y : Actor.PositionOfSpriteTip.y);
		
		Instantiate(bulletPrefab, spawnPos, direction);

		fireTimer.Restart();
	}

	public virtual void ExplosionShot(int bulletsToShoot, GameObject bulletPrefab, bool shootsBackwards)
	{
		Quaternion bulletMoveRotation;

		for (int i = 0; i < bulletsToShoot; i++)
		{
			// Bullets are spaced evenly around a full circle, regardless of the object's own
			// rotation: 4 bullets give 0, 90, 180 and 270 degrees, each shifted by -90.
			float rad = (2 * Mathf.PI) * (i / (float)bulletsToShoot);
			float deg = Mathf.Rad2Deg * (rad);

			bulletMoveRotation = Quaternion.AngleAxis(deg - 90 - (shootsBackwards ? 180 : 0), Vector3.forward);
			
			Instantiate(bulletPrefab, transform.localPosition, bulletMoveRotation); 
		}

		fireTimer.Restart();
	}

	public virtual void Buckshot(int bulletsToShoot, GameObject bulletPrefab, bool shootsBackwards)
	{
		// Spawn position is at the tip of the sprite.
		Vector3 spawnPos = this.transform.position + transform.up * (shootsBackwards ? -Actor.PositionOfSpriteTip.y : Actor.PositionOfSpriteTip.y);
		Quaternion direction;

		for (int i = 0; i < bulletsToShoot; i++)
		{
			// The spread covers 90 degrees from the first bullet to the last and is shifted by -45
			// so it centres on the facing: 3 bullets give offsets of -45, 0 and 45 degrees.
			float rad = (Mathf.PI / 2) * (i / (bulletsToShoot - 1f));
			float deg = Mathf.Rad2Deg * (rad) + transform.localEulerAngles.z;
			
			direction = Quaternion.AngleAxis(deg - 45 - (shootsBackwards ? 180 : 0), Vector3.forward);
			
			Instantiate(bulletPrefab, spawnPos, direction);
		}

		fireTimer.Restart();
	}

	// To add more shots after the prefab is instantiated.
	public void AddShot(Shot shot)
	{
		this.shots.Add(shot);

		shot.Initialize(this);
	}
}
