/*
 * Relays animation-event callbacks to the linked Musa component and to the Animator on this same
 * object. An attack runs AttackStart, then AttackHitOn and AttackHitOff around the window where
 * the attack capsule is enabled. Musa.OnHit, which sets _isHit and re-enables "cancelable", may
 * run between those two. The "cancelable" bool is shared with Musa.IsCanAttack, which starts a new
 * attack only while it is true, so these events decide when input can interrupt. Damage events
 * toggle _isDamaged, which makes Musa.Update skip input.
 */
using UnityEngine;

public class MusaAnimationChk : MonoBehaviour {
	//===============================
	//	public/protect variables
	//===============================
	//Class variables
	private Animator _animator;
	
	//GameObject variables
	public Musa _musa;
	private int attackType;

	// Use this for initialization
	void Start () {
		_animator = this.gameObject.GetComponent<Animator> ();

		if (null == _animator)
		{
			Debug.Log ("_animator == null");
		}
	}

	//==============================
	//		Animation Event		
	//==============================
	void AttackStart()
	{
		// Clearing _isHit lets AttackHitOff tell whether this swing landed. Setting selectAttack
		// to -1, outside the 0 to 2 range that IsCanAttack writes, keeps the same choice from
		// being read again.
		_musa._isHit = false;		
		_animator.SetBool ("cancelable", false);
		_animator.SetInteger ("selectAttack", -1);
	}
	
	void AttackCancelable()
	{
		_animator.SetBool ("cancelable", true);
	}

	void AttackHitOn()
	{
		int animatorStateId =_animator.GetCurrentAnimatorStateInfo (0).nameHash;

		//가이드 트레일 날리는곳
		
		int soundIdx = -1; // < 0 -> 사운드가 없는 공격 , > 0 -> 사운드가 있는 공격 (배열 인덱스 = 사운드 배열 인덱스 - 1 ) 배열 인덱스 : 0 = 검1 타격음 1 = 검 2 타격음
		
		// Compares the full-path hash of layer 0's current state with each attack state to pick a
		// trail prefab, an attackType and a 1-based sound number. Example: KickAttack3 gives
		// soundIdx 8, so CallAttackSound(7) plays acAttackSounds[7]. If no state matches, soundIdx
		// stays -1 and no sound plays, attackType keeps its last value, and the capsule is still
		// enabled.
		if ( Animator.StringToHash ("Attack.SwordAttack1")	== animatorStateId )
		{
			string name = "Effect/guide_trail_S_attack_01";
			_musa.Attack_Guide_Trail( name );		
			attackType = 2;
			soundIdx = 1;
		}
		else if ( Animator.StringToHash ( "Attack.SwordAttack2" ) == animatorStateId )
		{
			string name = "Effect/guide_trail_S_attack_02";		
			_musa.Attack_Guide_Trail( name );
			attackType = 3;
			soundIdx = 2;
		}
		else if ( Animator.StringToHash ( "Attack.SwordAttack3" ) == animatorStateId )
		{
			string name = "Effect/guide_trail_S_attack_03";		
			_musa.Attack_Guide_Trail( name );
			attackType = 2;
			soundIdx = 3;
		}
		else if ( Animator.StringToHash ( "Attack.SwordAttack4" ) == animatorStateId )
		{
			string name = "Effect/guide_trail_S_attack_04";		
			_musa.Attack_Guide_Trail( name );
			attackType = 1;
			soundIdx = 4;
		}
		else if ( Animator.StringToHash ( "Attack.KickAttack1" ) == animatorStateId )
		{
			string name = "Effect/guide_trail_K_attack_01";		
			_musa.Attack_Guide_Trail( name );
			attackType = 0;
			soundIdx = 6;
		}
		else if ( Animator.StringToHash ( "Attack.KickAttack2" ) == animatorStateId )
		{
			string name = "Effect/guide_trail_K_attack_02";		
			_musa.Attack_Guide_Trail( name );
			attackType = -1;
			soundIdx = 7;
		}
		else if ( Animator.StringToHash ( "Attack.SwordAttack5" ) == animatorStateId )
		{
			string name = "Effect/guide_trail_S_attack_05";		
			_musa.Attack_Guide_Trail( name );
			attackType = 0;
			soundIdx = 5;
		}
		else if ( Animator.StringToHash ( "Attack.KickAttack3" ) == animatorStateId )
		{
			string name = "Effect/guide_trail_K_attack_03";		
			_musa.Attack_Guide_Trail( name );
			attackType = 3;
			soundIdx = 8;
		}

		if ( 0 < soundIdx)
		{
			_musa.CallAttackSound (soundIdx - 1);
		}
			
		// Status 0 marks the window as open; AttackHitOff changes it to 2 unless other code has
		// set it in the meantime.
		_musa.AttackMissStatus = 0;
		_musa._attackCollider.GetComponent<CapsuleCollider>().enabled = true;		
		
	}
	
	void AttackHitOff()
	{
		if(_musa.AttackMissStatus == 0)
		{
			_musa.AttackMissStatus = 2; 
		}

		_musa._attackCollider.GetComponent<CapsuleCollider>().enabled = false;			
		
		// 적이 도망 간경우 Miss 표시를 해준다.
		if(	_musa._isHit == false)
		{
			// setMissTextActive also resets Musa.combo; EndMissText hides the label one second
			// later.
			_musa.setMissTextActive(true);
			this.Invoke("EndMissText", 1.0f );
		}
	}

	void AttackEnd()
	{
	}
	
	//===============================
	//	Damaged animation event		
	//===============================
	void DamagedStart()
	{
		// While "cancelable" is false, IsCanAttack refuses new attacks until DamagedEnd runs.
		_animator.SetBool ("cancelable", false); 	//공격 캔슬(중단) 불가..
		_musa._isDamaged = true; 					// 데미지를 입는 도중에 터치가 발생시 터치시 방향을 조정 받을수 있어 추가한 변수
		_musa._attackCollider.GetComponent<CapsuleCollider>().enabled = false;	// 피격시 이펙터가 나와서 무조건 끄도록 설정..
	}

	void DamagedEnd()
	{
		_animator.SetBool ("cancelable", true); 	//공격 캔슬(중단) 가능..
		_musa._isDamaged = false;		// 데미지를 입지 않은 경우로 바꾸어 준다. 	
	}

	//===============================
	//	Die animation event		
	//===============================
	void DieStart()
	{
		// Clears the dieChk bool that Musa.OnDie set, so it does not stay true after the die state
		// has begun.
		_animator.SetBool( "dieChk", false );
	}
	
	void DieEnd()
	{
	}
	
	//칼공격
	void AttackSword()
	{
		Debug.Log ("AttackSword");
	}
	
	public Animator GetMusaAnimation()
	{
		return _animator;
	}
	
	public int GetMusaAttackType()
	{
		return attackType;
	}
	
	void EndMissText()
	{
		_musa.setMissTextActive(false);
	}
}
