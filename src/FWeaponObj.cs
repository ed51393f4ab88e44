/*
 * Drives a spawned weapon object that moves by MoveVector each physics step, circle-casts along
 * its path and hits units or blocking tiles before destroying itself. Its lifetime is measured
 * against the owner world's Gametime. PAUSED freezes everything, LOGIC_PAUSED stops movement and
 * collision but keeps the animation running, and ANIM_PAUSED stops only the animation. A hit goes
 * through DoHitUnit for damage or stun, then HitSomething spawns the impact effect or unit once
 * and destroys the object.
 */
using UnityEngine;
using System;

public class FWeaponObj : MonoBehaviour
{
	public float ExistTime;
	public float CollideRadius;

	public FUnit Target;
	public FUnit Owner;

	public Vector2 MoveVector;

	public FProtoWeapon ProtoWeapon;

	public FAnimationController mAnimController;

	public Vector2 LandPosition;

	public float StunTime;

	protected bool mHitSomething;

	protected float mExistUntilTime = -1;

	/// <summary>
	/// Fixed buffer reused by each cast to avoid allocation; hits beyond 20 in one cast are
	/// dropped.
	/// </summary>
	private readonly RaycastHit2D[] mHits = new RaycastHit2D[20];

	private void Start()
	{
		// Example: ExistTime 2 at Gametime 10 makes the object destroy itself once Gametime
		// reaches 12.
		if(ExistTime > -1)
		{
			mExistUntilTime = Owner.World.Gametime + ExistTime;
		}

		// Colliding in Start catches targets already in reach when the weapon spawns.
		DoCollision();

		mAnimController = TryPlayWeaponAnimation(ProtoWeapon.Visual, "Play");
	}

	private void FixedUpdate()
	{
		if(Owner.World.State == FWorld.GameState.PAUSED)
		{
			return;
		}

		if(Owner.World.State != FWorld.GameState.LOGIC_PAUSED)
		{
			if(Owner.World.Gametime >= mExistUntilTime)
			{
				UnityEngine.Object.Destroy(gameObject);
				return;
			}
			
			DoCollision();
			
			if(MoveVector != Vector2.zero)
			{
				transform.Translate(MoveVector * Time.deltaTime, Space.World);
				
				if(LandPosition != Vector2.zero)
				{
					var doneDir = MoveVector.normalized;
					var actualDir = LandPosition - (Vector2)transform.position;
					
					// Once the direction to LandPosition no longer matches the travel direction,
					// the weapon has reached or passed that point, so it snaps there and counts as
					// landed.
					if(doneDir != actualDir.normalized)
					{
						transform.position = LandPosition;
						
						HitSomething();
						return;
					}
				}
				
				if(Owner == null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
		}

		if(Owner.World.State != FWorld.GameState.ANIM_PAUSED)
		{
	        if (mAnimController != null)
	        {
	            mAnimController.Update(Time.deltaTime);
	        }
		}
	}

	protected FAnimationController TryPlayWeaponAnimation(string animDefName, string animName)
	{
		FAnimDef animDef = FAnimDefManager.GetAnimDef(animDefName);

		if (animDef == null)
			return null;

		int idx = FAnimDefManager.GetAnimTypeID( animName );
		if (idx < 0)
			return null;
		FAnimationController animController = new FAnimationController(animDefName, animDef, transform.GetChild(0).gameObject);
		animController.PlayAnim(idx, true);

		animController.SetFacing(Owner.Facing, false);

		return animController;
	}

	protected void DoCollision()
	{
		var didHit = false;

		// The cast length is the distance moved this step, so only the stretch about to be covered
		// is checked.
		var hitSize = Physics2D.CircleCastNonAlloc(transform.position, CollideRadius, MoveVector.normalized, mHits, MoveVector.magnitude * Time.deltaTime);

		for(var i = 0; i < hitSize; i++)
		{
			var hit = mHits[i];
			var col = hit.collider;

			if(col.isTrigger)
			{
				continue;
			}

			var unit = FApp.World.GetUnitFromGO(col.gameObject);
			
			if(ShouldHitUnit(unit))
			{
				DoHitUnit(unit);
				
				transform.position = hit.point;
				
				didHit = true;
			}
			else
			{
				// After a unit has been hit, the first non-unit collider ends the scan instead of
				// being treated as a blocker.
				if(didHit) break;

				var tile = FApp.World.GetTileFromGO(col.gameObject);

				if(tile == null || tile.TerrainPassable || tile.Hole)
				{
					continue;
				}

				var tilePos = tile.Position.ToVector2();

				// A tile is skipped only when it is 0.4 or more away on both axes. Example: tile
				// (3,5) and weapon (3.2,4.5) give dx 0.2, so it blocks.
				if(Mathf.Abs(tilePos.x - transform.position.x) >= 0.4f && Mathf.Abs(tilePos.y - transform.position.y) >= 0.4f)
				{
					continue;
				}

				// Only the first unit on a blocking tile that passes ShouldHitUnit is hit.
				for(var j = 0; j < tile.Units.Count; j++)
				{
					var tileUnit = tile.Units[j];

					if(ShouldHitUnit(tileUnit))
					{
						DoHitUnit(tileUnit);
						break;
					}
				}
				
				transform.position = hit.point;
				didHit = true;
			}
		}

        if(didHit)
        {
			HitSomething();
		}
	}

	protected void DoHitUnit(FUnit unit)
    {
		// A positive StunTime replaces damage with a stun.
		if(StunTime > 0)
		{
			unit.OnStunned(Owner, StunTime);
		}
		else
		{
			unit.OnAttacked(Owner, null, false, ProtoWeapon);
		}
	}

	protected bool ShouldHitUnit(FUnit unit)
	{
		if(unit != null)
		{
			if(ProtoWeapon != null)
			{
				// Ranged weapons pass through units whose proto does not block projectiles.
				if(ProtoWeapon.Type == "Ranged" && unit.ProtoUnit.BlocksProjectiles == false)
				{
					return false;
				}

				if(unit != Target && ProtoWeapon.OnlyDamageTarget)
				{
					return false;
				}
			}

			// Weapons with a LandPosition never hit units tagged "EnemyCharacter".
			if(LandPosition != Vector2.zero)
			{
				if(unit.IsTag("EnemyCharacter"))
				{
					return false;
				}
			}

			// The owner is never hit by its own weapon.
			if(unit != Owner)
			{
				return true;
			}
		}

		return false;
	}
	
	protected void HitSomething()
	{
		// Both the collision and the landing path can call this, so the flag keeps the impact from
		// spawning twice.
		if(mHitSomething)
		{
			return;
		}

		if(Owner != null && Owner.World != null && ProtoWeapon != null && FCoreUtil.Valid(ProtoWeapon.ImpactFX))
		{
			var ImpactUnit = FApp.ProtoUnitManager.GetProtoUnit(ProtoWeapon.ImpactFX, true);
			// Rounds the weapon's position to integer tile coordinates to match against open
			// tiles.
			var position = new FPoint2(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
			var tile     = Owner.Room.GetClosestOpenTile(position, true, null, false, false);

			// An effect is spawned instead of a unit when the impact has no proto unit or the
			// nearest open tile is not the impact tile. It uses the weapon name plus "_Impact"
			// when a proto unit does exist.
			if(ImpactUnit == null || tile == null || tile.Position != position)
			{	
				string ImpactName = ProtoWeapon.ImpactFX;
				if(ImpactUnit != null)
				{
					ImpactName = ProtoWeapon.Name + "_Impact";
				}
				Owner.World.SpawnEffect(ImpactName, transform.position, 200);
			}
			else if(tile != null)
			{
				position = tile.Position;
				var r    = -1;
				
				Owner.World.SpawnUnitAtPosition(ProtoWeapon.ImpactFX, position, out r, false);
			}

		}

		mHitSomething = true;
		
		Destroy(gameObject);
	}
}
