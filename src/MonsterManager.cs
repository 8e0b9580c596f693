/*
 * Sends monsters along the x axis at the hero in waves of monstersPerWave times stageLevel, and
 * nothing happens until startMonsterGen is called or while the hero is dead. Start must run first:
 * it finds the hero by the name "Player", Stage on the same object and the score panel by its tag.
 * Each frame it may spawn one monster, then strikes or moves every live monster. When a whole wave
 * has been spawned and none is left, stageLevel goes up and the next wave begins.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends monsters at the hero in waves, one at a time from a random side. A monster within reach on the side
/// the hero faces is struck once a swing while the attack collider is on; one that reaches the hero damages it.
/// </summary>
public class MonsterManager : MonoBehaviour
{
	public float spawnDistance = 8.0f;
	public float spawnInterval = 2.0f;
	public float reach = 2.0f;
	public float contactDistance = 0.5f;
	public float speed = 2.0f;
	public int health = 150;
	public int damage = 10;
	public int monstersPerWave = 3;	// wave 마다 stageLevel 배로 늘어남

	class Monster
	{
		public GameObject go;
		public int hp;
		public bool struck;
	}

	private List<Monster> monsters = new List<Monster>();
	private bool bGen = false;
	private int spawned = 0;
	private float spawnTimer = 0.0f;

	private Musa musa;
	private Stage stage;
	private ScorePanelUI scorePanelUI;

	void Start ()
	{
		musa = GameObject.Find ("Player").GetComponent<Musa>();
		stage = GetComponent<Stage>();
		scorePanelUI = GameObject.FindGameObjectWithTag( "ScorePanel" ).GetComponent<ScorePanelUI>();
	}

	public void startMonsterGen()
	{
		bGen = true;
	}

	void Update ()
	{
		if( !bGen || !musa._isLive )
			return;

		// Wave 1 has 3 monsters, wave 2 has 6 and wave 3 has 9.
		int waveCount = monstersPerWave * stage.stageLevel;
		spawnTimer -= Time.deltaTime;
		// spawnTimer starts at 0, so the first monster of a wave spawns at once and the next ones
		// come spawnInterval apart.
		if( spawned < waveCount && spawnTimer <= 0.0f )
		{
			Spawn();
		}

		bool attacking = musa._attackCollider.GetComponent<CapsuleCollider>().enabled;
		bool facingRight = musa.transform.forward.z > 0.0f;
		float heroX = musa.transform.position.x;

		// Iterates over a copy because Strike and Remove take monsters out of the list.
		foreach( Monster m in monsters.ToArray() )
		{
			float side = m.go.transform.position.x < heroX ? -1.0f : 1.0f;
			float dist = Mathf.Abs( m.go.transform.position.x - heroX );

			// struck is reset while the collider is off, so one swing strikes each monster at most
			// once.
			if( !attacking )
			{
				m.struck = false;
			}
			else if( !m.struck && dist <= reach && ( side > 0.0f ) == facingRight )
			{
				m.struck = true;
				// A monster that is struck and survives is pushed out to twice the reach on its
				// side: with the hero at x 0 and a reach of 2, a monster at 1.5 goes to 4.
				Strike( m, heroX + side * reach * 2.0f );
				continue;
			}

			// Steps toward the hero: side is +1 on the right, so x falls.
			m.go.transform.position -= new Vector3( side * speed * Time.deltaTime, 0, 0 );
			if( Mathf.Abs( m.go.transform.position.x - heroX ) <= contactDistance )
			{
				Remove( m );
				musa.OnDamaged( damage );
				// Once the hero has died, the rest of this frame is skipped, and so is the wave
				// check.
				if( !musa._isLive )
					return;
			}
		}

		// 웨이브 종료, 다음 웨이브 시작
		if( spawned >= waveCount && monsters.Count == 0 )
		{
			stage.stageLevel++;
			spawned = 0;
		}
	}

	void Spawn()
	{
		float side = Random.Range( 0, 2 ) == 0 ? -1.0f : 1.0f;
		GameObject go = new GameObject( "Monster" );
		go.transform.position = musa.transform.position + new Vector3( side * spawnDistance, 0, 0 );
		monsters.Add( new Monster { go = go, hp = health } );
		spawned++;
		spawnTimer = spawnInterval;
	}

	void Strike( Monster m, float pushBackX )
	{
		m.hp -= musa.Power;
		musa.AttackMissStatus = 1;
		musa.OnHit();

		if( m.hp <= 0 )
		{
			Remove( m );
			scorePanelUI.AddScore( 100 );
		}
		else
		{
			m.go.transform.position = new Vector3( pushBackX, m.go.transform.position.y, m.go.transform.position.z );
		}
	}

	void Remove( Monster m )
	{
		monsters.Remove( m );
		Destroy( m.go );
	}
}
