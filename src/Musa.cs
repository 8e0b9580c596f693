using UnityEngine;
using System.Collections;

/// <summary>
/// Player controller: reads taps or mouse buttons to pick an attack side, keeps HP and the combo
/// count, and shows the result panel three seconds after death.
/// </summary>
public class Musa : MonoBehaviour
{
	//===============================
	//	public/protect variables
	//===============================
	//Class variables
	private Animator _animator;

	public bool _isLive = true;
	public bool _isDamaged;
	public bool _isHit;

	public GameObject gameResult;

	public GameObject _defaultCollider;
	public GameObject _attackCollider;

	public float GuideTrailPosX = -0.3f;
	public float GuideTrailPosY = 0.8f;

	private bool _isDie = false;
	private int _selectAttack = 0;
	private bool _isRight = false;					//캐릭터의 진행방향 체크

	private Transform tr;

	public int AttackMissStatus;//공격 미스 상태값 0 : 초기화 된상태 , 1: 공격히트 성공 2 : 공격히트 실패 
	
	public Transform invincibleTr;	// 무적 상태중에 파티클 움직이기 위한 트렌스폼
	private ParticleSystem invinciblePs;

	//Android Sound
	public float attackSoundVolume = 0.2f;
	public float attackSuccessSoundVolume = 10f;
	public float damagedSoundVolume = 1.0f;
	public float diedSoundVolume = 1.0f;
	
	public Transform guideTrailTr;
	public AudioClip acAttack;
	public AudioClip acAttackSuccess;
	public AudioSource asLowHp;

	public AudioClip[] acAttackSounds;	// 캐릭터 공격음 / 이펙트 / ... 등등
	public float kickPos1 = 0.5f;		// 킥 트레일을 보정하기 위한 변수( 벡터때문에 좀 짜증나서 )
	public float kickPos2 = 0.5f;		// 킥 트레일을 보정하기 위한 변수( 벡터때문에 좀 짜증나서 )
	public float kickPos3 = 0.5f;		// 킥 트레일을 보정하기 위한 변수( 벡터때문에 좀 짜증나서 )

	public GameObject lbMissLabel;		// 몬스터가 피해가는 경우 표시할 문구 오브젝트

	//bar그리기 용 변수
	public UISprite fsHpBar;
	public UILabel lbHp;
	private int initHp;

	// 데미지 액션 제거를 위해 사용
	public UITexture textureDamaged;
	
	private UIMgrInGame uimgr;

	// 체력이 낮을경우 사용하기 위함
	public Material invincibleMaterial; 
	public GameObject vanhelsingModel;
	Texture blackTexture;
	Texture invincibleTexture;
	Shader invincibleShader;
	Shader defaultShader;

	//콤보 시스템으로 인하여 추가된 변수
	//int combo는 연속 콤보 수
	//int maxCombo는 연속 콤보 중 최대 콤보값
	//GUi Text를 통해 화면 상에 표시함
	public int combo = 0;
	public int maxCombo = 0;
	public GUIText lbCombo;
	float comboTimer = 0;

	public GameObject Prefab_ComboText_;
	public int ComboStartCount_ = 10;

	private float _DieAnimationTimer;

	public int HP { get; set; }
	public int Power { get; set; }
	public int CurrentPower { get; set;}
	public bool IgnoreCollision { get; set; }	//이것이 True일 경우 충돌에 사용되는 체력 변수에 대한 검사 X
	public int PowerBalance { get; set; }

	/// <summary>
	/// Spawns a floating combo label only once combo reaches ComboStartCount_ (10 by default); hits
	/// before that add no text.
	/// </summary>
	private void MakeCombo()
	{
		if ( combo >= ComboStartCount_ )
		{
			GameObject go = GameObject.Instantiate( Prefab_ComboText_, this.transform.position, Quaternion.Euler( 0, 0, 0 ) ) as GameObject;

			ComboText comboText = go.GetComponent<ComboText>();
			comboText.SetInit ( string.Format ("Combo {0}", combo) );
		}
	}
	// Use this for initialization
	void Start ()
	{
		uimgr = GameObject.Find ("UIMgrInGame").GetComponent<UIMgrInGame>();
		tr = GetComponent<Transform> ();
		
		if( null != audio )
		{
			audio.Play();	
		}

		// _animator is never assigned before Start, so the lock branch is skipped and the animator
		// is fetched from the children and run at full speed.
		if( null != _animator )
		{
			_animator.speed = 0; // 게임 스타트 준비 상태에선 애니메이션 잠금
		}	
		else
		{
			_animator = gameObject.GetComponentInChildren<Animator> ();
			_animator.speed = 1.0f;
		}

		if( null != _defaultCollider )
		{
			_defaultCollider.SetActive (true);
		}
		
		//능력치 정보 설정
		HP = PlayerPrefs.GetInt("ABILITY_HEALTH");

		initHp = PlayerPrefs.GetInt("ABILITY_HEALTH");

		lbHp.text = HP.ToString();

		Power = PlayerPrefs.GetInt("ABILITY_POWER");

		//기본 충돌 판정 함수 사용
		IgnoreCollision = false;

		combo = 0;
		maxCombo = 0;

		invincibleShader = Shader.Find("MatCap/Vertex/Textured Add");
		defaultShader = Shader.Find ("Diffuse");

		blackTexture = Resources.Load( "Black_Texture" ) as Texture;
		invincibleTexture = Resources.Load( "Skull_Hit" ) as Texture;

		_DieAnimationTimer = 3.0f;
		
		createAudioSource ();

		// 튜토리얼 보여주기
		PlayerPrefs.SetInt("TUTORIAL_SHOW", 0);

		// TUTORIAL_SHOW is set to 0 just above, so this branch never runs and the tutorial is
		// shown on every start; monster generation is then left to the tutorial UI.
		if( PlayerPrefs.GetInt("TUTORIAL_SHOW") == 1)
		{
			uimgr.onTutorialOnOff(false);
			GameObject.Find("_MonsterManager").GetComponent<MonsterManager>().startMonsterGen();					
		}
		else
		{
			uimgr.onTutorialOnOff(true);
			PlayerPrefs.SetInt("TUTORIAL_SHOW",1);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//Logic for combo label
		if ( combo >= ComboStartCount_ && comboTimer > 0 )
		{
			comboTimer -= Time.deltaTime;
			lbCombo.enabled = true;
			lbCombo.text = combo + " Combo";
		}
		else
		{
			lbCombo.enabled = false;
		}
		
		//GUI에서 터치 처리 된 경우 Return;...
		if ( UICamera.hoveredObject != null ) return;

		//사용자 정의 UI가 실행중인경우..
		if( uimgr.bPaused ) return;

		if ( _isLive == true )
		{
			//PC
			if(!_isDamaged)
			{
				//Mobile
				if( Input.touchCount > 0 )
				{
					setTouchEvent();
					return;
				}
				else
				{
					if( Input.GetButtonDown("Fire1") && IsCanAttack() )
					{	
						_isRight = false;
						transform.forward = new Vector3(0,0,-1.0f);
					}

					if( Input.GetButtonDown("Fire2") && IsCanAttack() )
					{	
						_isRight = true;
						transform.forward = new Vector3(0,0,1.0f);
					}
				}
			}

			if( invinciblePs != null && invinciblePs.isPlaying)
			{
				invinciblePs.transform.position = Vector3.Lerp( invinciblePs.transform.position, invincibleTr.position, 0.5f );
			}
		}
		else
		{
			if( asLowHp.enabled )
			{
				asLowHp.enabled = false;
			}

			// Counts down _DieAnimationTimer (3 s) so the death animation plays out before the
			// result panel opens; it opens only once because activeSelf is checked first.
			if( gameResult.activeSelf == false )
			{
				_DieAnimationTimer -= Time.deltaTime;

				if ( _DieAnimationTimer <= 0.0f )
				{
					gameResult.SetActive( true );
				}
			}

		}
	}

	/// <summary>
	/// Has side effects: when "cancelable" is set it also fires the attack trigger and picks attack
	/// 0, 1 or 2 at random, so call it only when an attack is really wanted.
	/// </summary>
	bool IsCanAttack()
	{	
		if( _animator.GetBool("cancelable"))
		{
			_animator.SetTrigger ("attackChk2");
			_selectAttack = Random.Range(0,3);
			_animator.SetInteger ("selectAttack", _selectAttack);
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// Adds one extra AudioSource per clip; playback itself goes through the main audio source's
	/// PlayOneShot.
	/// </summary>
	void createAudioSource()
	{
		for (int i = 0; i < acAttackSounds.Length; i ++)
		{
			AudioSource vAS = gameObject.AddComponent<AudioSource> ();
			vAS.clip = acAttackSounds [i];
			vAS.playOnAwake = false;
		}
	}

	public void CallAttackSound ()
	{
		this.audio.PlayOneShot (acAttack,attackSoundVolume);
	}

	/// <summary>
	/// Falls back to the default attack clip when the index is out of range or the slot is empty,
	/// so a short clip array never throws.
	/// </summary>
	public void CallAttackSound ( int _clipIdx )
	{
		if (0 < acAttackSounds.Length && acAttackSounds.Length > _clipIdx )
		{
			if (null != acAttackSounds [_clipIdx] )
			{
				this.audio.PlayOneShot (acAttackSounds [_clipIdx], attackSoundVolume);
			}
			else
			{
				CallAttackSound ();
			}
		}
		else
		{
			CallAttackSound ();
		}
	}

	//==============================
	//		Musa Call to animation event		
	//==============================
	//musa caller func..
	public void OnDie()
	{
		_isDie = true;
		_animator.SetBool( "dieChk", _isDie );
		_isLive = false;
		
		_defaultCollider.SetActive(false);
	}

	/// <summary>
	/// Called for each landed hit: restarts the 2 s combo window, raises maxCombo, and lets the
	/// next attack cancel the current one.
	/// </summary>
	public void OnHit()
	{
		//콤보 시스템
		comboTimer = 2.0f;
		combo ++;
		if ( combo > maxCombo )
		{
			maxCombo = combo;
		}
		//콤보 텍스트 출력
		MakeCombo();
		_animator.SetBool("cancelable",true);
		_isHit = true;
		
		//히트 시스템이 들어간 카메라 쉐이크 부르기
		CameraShake vCS = Camera.main.GetComponent<CameraShake>();
		// A new shake is started only when none is running, so fast hits do not stretch it out.
		if( vCS.shake <= 0.0f )
		{
			vCS.shake = 0.3f;
		}

		// 사용자에게 몬스터 타격시 통각을 주기 위한 소리
		this.audio.PlayOneShot( acAttackSuccess, attackSuccessSoundVolume );

	}

	/// <summary>
	/// Any hit taken resets the combo to zero, even if the hero survives it.
	/// </summary>
	public void OnDamaged( int damage )
	{
		//콤보 초기화
		combo = 0;

		// 데미지를 움직이는 도중에 받을 수 있으므로..
		if( _attackCollider.GetComponent<CapsuleCollider>().enabled == true )
		{
			_attackCollider.GetComponent<CapsuleCollider>().enabled = false;
		}

		HP -= damage;

		// HP itself may go below zero; only the label is clamped to 0.
		lbHp.text = (HP<0? 0:HP).ToString();	

		if ( 0 >= HP )
		{
			// 사망 함수
			OnDie();
			// 비프음 삽입
			if( acAttackSounds.Length > 9 )
			{
				if( acAttackSounds[9] != null)
					this.audio.PlayOneShot( acAttackSounds[9], diedSoundVolume );
			}
		}
		else
		{
			if( acAttackSounds.Length > 8 )
			{
				// 캐릭터에게 통감을 느끼도록 하는 사운드 추가
				if( acAttackSounds[8] != null)
					this.audio.PlayOneShot( acAttackSounds[8], damagedSoundVolume );
			}

			// 허리 애니메이션 트리거 vcontrolBody
			_animator.SetTrigger( "damagedChk" );
			_animator.SetInteger( "selectDamaged", Random.Range(0, 2) );			
		}

		//체력창 그리기 - 현재값/초기값
		fsHpBar.fillAmount = (float)HP / initHp;

		//피격되면 무적 타임을 주기 위함 무적타임중에는 켜어져 있음
		InvincibleEffect();

		// 채력이 0.2 이하일때
		if ( fsHpBar.fillAmount < 0.2f)
		{
			if( !asLowHp.enabled )
			{
				asLowHp.enabled = true;
			}
			if( textureDamaged.enabled == false )
			{
				textureDamaged.enabled = true;
				// 텍스쳐 알파 시킴
				StartCoroutine(damageTextureAlpha(3.0f));
			}
		}
	}

	IEnumerator damageTextureAlpha( float _timer )
	{
		float time = 0.0f;
		bool bDown = true;
		textureDamaged.alpha = 1.0f;

		// 채력이 떨어져 있는 상황 단 채력바를 over시 for문이 종료됨
		while ( fsHpBar.fillAmount > 0.0f )
		{
			// alpha Loop
			if ( 0.0f >= textureDamaged.alpha && bDown)
			{
				bDown = false;
			}
			else if( 1.0f <= textureDamaged.alpha && bDown == false)
			{
				bDown = true;
			}
			
			if( textureDamaged.alpha >= 0.0f && bDown == true)
			{
				// 알파 감소
				textureDamaged.alpha -= 0.03f; 
			}
			else
			{
				// 알파 상승
				textureDamaged.alpha += 0.03f;
			}
			yield return null;
		}
	}

	public void Attack_Guide_Trail( string name )
	{
		// 위치가 있어 축별로 방향을 조정해주어야 하는 것들 있어서 방향별로 나누어 놨습니다.
		if ( name.CompareTo("Effect/guide_trail_K_attack_03") != 0)
		{
			// 정상 동작
			if( _isRight ) { name += "_R"; }
			else { name += "_L"; }
		}
		GameObject loadGo = Resources.Load<GameObject>( name );
		Object go = Object.Instantiate(loadGo);
		
		GameObject gameGo = null;
		//이미지 위치를 조정하여 플레이어에게 붙여주는 부분
		if( go is GameObject )
		{
			gameGo = go as GameObject;
		}
		if( null != gameGo )
		{
			gameGo.transform.parent = guideTrailTr;
			gameGo.transform.position = new Vector3(0, 1.0f, 0);

			//pos balance
			if( name.CompareTo("Effect/guide_trail_S_attack_02_R") == 0 || name.CompareTo("Effect/guide_trail_S_attack_04_R") == 0 )
			{
				gameGo.transform.position += new Vector3(0, 0, -1.0f);
			}

			if( name.Contains( "Effect/guide_trail_K_attack_01" ) )
			{
				gameGo.transform.position -= new Vector3(0, kickPos1 , 0);
			}
			if( name.Contains ( "Effect/guide_trail_K_attack_02" ) )
			{
				gameGo.transform.position -= new Vector3(0, kickPos2, 0);
			}
			if ( name.Contains ( "Effect/guide_trail_K_attack_03" ) )
			{
				gameGo.transform.position -= new Vector3(0, kickPos3, 0);
			}
			if ( name.Contains ( "Effect/guide_trail_S_attack_04" ) )
			{
				gameGo.transform.position += new Vector3( (_isRight? 1 : -1), 0, 0);
			}
			
		}
		// Trails are destroyed after 1 second; if the load fails gameGo stays null.
		Destroy( gameGo, 1.0f );
	}
	
	void InvincibleEffect()
	{
		StartCoroutine("invincibleShine");
	}
	
	/// <summary>
	/// Swaps to the invincible shader for 3 seconds after each hit, then puts the Diffuse shader
	/// back.
	/// </summary>
	IEnumerator invincibleShine()
	{
		float timerMax = 3.0f;
		float timer = 0.0f;
		vanhelsingModel.renderer.material.shader = invincibleShader;

		while( timer < timerMax )
		{
			timer += Time.deltaTime;

			vanhelsingModel.renderer.material.SetTexture("_MainTex", blackTexture );
			vanhelsingModel.renderer.material.SetTexture("_MatCap", invincibleTexture );			

			yield return null;
		}
		vanhelsingModel.renderer.material.shader = defaultShader;
	}

	public void Guide_Trail()
	{
		string name = "Effect/guide_trail";

		GameObject loadGo = Resources.Load< GameObject >( name );
		
		Object go = Object.Instantiate( loadGo );
		
		GameObject gameGo = null;
		
		if(go is GameObject)
		{
			gameGo = go as GameObject;
		}
		
		if(null != gameGo )
		{
			gameGo.transform.parent = this.gameObject.transform;
			
			if( _isRight)
			{
				gameGo.transform.rotation = Quaternion.Euler(0,180,180);
			}
			else
			{
				gameGo.transform.rotation = Quaternion.Euler(0,0,180);
			}
			
			Vector3 vec = gameGo.transform.position;
			
			vec.x += (_isRight)?GuideTrailPosX : -GuideTrailPosX;
			vec.y += GuideTrailPosY;
			
			gameGo.transform.position = vec;
		}
		Destroy( gameGo, 1.0f );
	}
	
	//터치 이벤트 
	private void setTouchEvent()
	{
		// 터치가 여러번 일어날 경우 처리
		int touchCount = Input.touchCount; 
		
		if( touchCount > 0 )
		{
			for( int i = 0; i < touchCount; i++)
			{
				Touch mTouch = Input.GetTouch( i );
				
				//상대 좌표계의 위치 값을 이용하여 RayCast 정보 얻기
				
				Ray ray = Camera.main.ScreenPointToRay(mTouch.position);
				
				// 강제 레이캐스트 ( 그리기용 )
				Debug.DrawRay(ray.origin, ray.direction * 100.0f, Color.green);
				
				//ray.position을 이용 레이케스트 정보 얻기
				RaycastHit hitInfo;
				if(Physics.Raycast( ray, out hitInfo, Mathf.Infinity)) //Touch
				{
					//컨트롤러 초기화 처리를 위해 터치 시작에서만 처리
					if( mTouch.phase == TouchPhase.Began) //Touch BEGIN
					{
						Object effectObj = Resources.Load( "Effect/click" );
						Instantiate( effectObj, hitInfo.point, Quaternion.identity );
						
						//터치 시작에서만 처리할 수 있도록 switch문 밖에서 처리
						if( hitInfo.point.x <= 0 ) //-x 좌표가 0보다 작을때
						{
							if( IsCanAttack ())
							{
								_isRight = false;
								transform.forward = new Vector3(0,0,-1.0f);
							}
						}
						else // +x 좌표가 0 보다 클때
						{
							if( IsCanAttack ())
							{
								_isRight = true;
								transform.forward = new Vector3(0,0,1.0f);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Both showing and hiding the miss label reset the combo.
	/// </summary>
	public void setMissTextActive(bool _bActive)
	{
		this.combo =0;
		lbMissLabel.SetActive(_bActive);
	}
}
