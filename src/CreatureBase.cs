/*
 * A coroutine plays a comma-separated list of animation clips, each once, and plays a clip in
 * reverse when its name starts with '!'. Stop-condition flags can end the sequence early on death
 * or on a hit, which OnHurt records. Projectiles touched by the character controller are told to
 * hit this object.
 */
using UnityEngine;
using System.Collections;

public class CreatureBase : MonoBehaviour
{
	protected bool IsForcePlayingAnimation = false;
	public bool DidLastForcePlaySucceed = false;
	
	/// <summary>
	/// Set only while a forced sequence runs, and reset at the start of each sequence.
	/// </summary>
	bool gotHurt = false;

	public virtual bool IsDead()
	{
		return false;
	}

	protected virtual void OnHurt()
	{
		if( IsForcePlayingAnimation )
			gotHurt = true;
	}
	
	public virtual IEnumerator ForcePlayAnimation( string animSequence, ForcePlayStopConditions stopConditions )
	{
		IsForcePlayingAnimation = true;
		DidLastForcePlaySucceed = false;
		
		gotHurt = false;
		
		// Uses the Animation on this object if there is one, otherwise the first one found in its
		// children.
		Animation anim = animation;
		if( !anim )
			anim = GetComponentInChildren<Animation>();
		
		anim.Stop();
		
		int numCompleted = 0;
		string[] animsToPlay = animSequence.Split(',');
		for( int i=0; i<animsToPlay.Length && (!IsDead() || (stopConditions & ForcePlayStopConditions.Dead)==0 ) && (!gotHurt || (stopConditions & ForcePlayStopConditions.Hurt)==0 ); i++ ) {
			
			string animName = animsToPlay[i].Trim();
			if( animName == string.Empty ) {
				continue;
			}

			bool isReversed = animName[0] == '!';
			if( isReversed )
				animName = animName.Substring(1);
									
			if( anim[animName] == null ) {
				Debug.LogWarning("CreatureBase.ForcePlayAnimation(" + animSequence + ") on " + name + ": no animation \"" + animName + "\"!" );
				continue;
			}
			
			WrapMode orgWrapMode = anim[animName].wrapMode;
			anim[animName].wrapMode = WrapMode.Once;

			float animLength;
			if( isReversed ) {
				// Duration in seconds is length divided by speed, so a 2 s clip at speed 0.5 waits
				// 4 s. Reverse play then flips the speed and starts from the clip's end.
				animLength = anim[animName].length / anim[animName].speed;
				anim[animName].speed *= -1;
				anim[animName].time = anim[animName].length;
				anim.Play(animName);
			} else {
				animLength = anim[animName].length / anim[animName].speed;
				anim.Play(animName);
			}
			
			float left = animLength;
			while( left > 0 ) {
				yield return new WaitForFixedUpdate();
				left -= Time.fixedDeltaTime;
				
				if(gotHurt && (stopConditions & ForcePlayStopConditions.Hurt)>0 ) {
					anim.Stop(animName);
					break;
				}
			}
			
			// Restores the speed, time and wrap mode so the clip plays normally afterwards.
			if( isReversed ) {
				anim[animName].speed *= -1;
				anim[animName].time = 0;
			}
			anim[animName].wrapMode = orgWrapMode;
			
			// A clip cut short by a hit is not completed.
			if( left <= 0 )
				numCompleted++;
			
			yield return new WaitForFixedUpdate();
		}
		
		IsForcePlayingAnimation = false;
		// Empty entries and missing clips are skipped but still counted in Length. For example,
		// "a,,b" completes 2 of 3, so the sequence reports failure.
		DidLastForcePlaySucceed = numCompleted==animsToPlay.Length;
	}
	
	protected virtual void OnControllerColliderHit( ControllerColliderHit hit )
	{
		Projectile proj = hit.gameObject.GetComponent<Projectile>();
		if( proj != null ) {
			proj.HitThem(gameObject);
		}
	}
	
	public virtual void OnHitByProjectile(int damage)
	{
	}
}
