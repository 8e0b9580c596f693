/*
 * Fight-scene tests that reach combat through the lobby, then feed the host button presses,
 * touches, animation events sent to Model and damage sent to Player, and check the printed lines
 * and the state of components fetched by name. Fight(false) stops the monsters from walking, so
 * facing, combo and damage checks are not disturbed by them.
 */
using UnityEngine;
using Xunit;

public class FightTests : GameTest
{
	[Fact]
	public void StartShowsHpAndTheTutorialThenMonstersCome()
	{
		Lobby();
		// Set before onStartClicked so the fight reads 120 as the hero's health instead of the
		// first-launch 100.
		PlayerPrefs.SetInt( "ABILITY_HEALTH", 120 );
		string start = Run( "send UIMgr onStartClicked", "wait 0.1" );
		Assert.Contains( "lbHp: 120", start );
		Assert.Contains( "Tutorial shown", start );
		// While the tutorial is up, no monster appears within 3 s and the press does not turn the
		// hero, who still faces +z.
		Assert.DoesNotContain( "Monster", Run( "press Fire1", "wait 3" ) );
		Assert.Equal( 1, GameObject.Find( "Player" ).transform.forward.z );

		// Passing false closes the tutorial, and only then is a monster placed.
		string closed = Run( "send UIMgrInGame onTutorialOnOff false" );
		Assert.Contains( "Tutorial hidden", closed );
		Assert.Contains( "Monster: at", closed );
	}

	[Fact]
	public void ButtonsAndTouchesTurnTheHeroOnlyWhenItCanAttack()
	{
		Lobby();
		Fight( false );
		Transform hero = GameObject.Find( "Player" ).transform;
		var animator = Get<Animator>( "Model" );
		// Runs one command and reads the hero's forward z: -1 when facing left, 1 when facing
		// right.
		float Facing( string command ) { Run( command ); return hero.forward.z; }

		Assert.Equal( -1, Facing( "press Fire1" ) );
		Assert.Equal( 1, Facing( "press Fire2" ) );
		// The screen is 1280 wide, so 639 is just left of the middle at 640 and 641 just right;
		// the camera maps them to x of -0.01 and 0.01.
		Assert.Equal( -1, Facing( "touch 639 300" ) );
		Assert.Equal( 1, Facing( "touch 641 300" ) );
		Assert.True( animator.GetBool( "attackChk2" ) );
		Assert.InRange( animator.GetInteger( "selectAttack" ), 0, 2 );

		// Once AttackStart has come, presses do not turn the hero until AttackCancelable arrives.
		Run( "send Model AttackStart" );
		Assert.Equal( 1, Facing( "press Fire1" ) );
		Run( "send Model AttackCancelable" );

		// A press while the pointer is over a UI object is ignored.
		UICamera.hoveredObject = hero.gameObject;
		Assert.Equal( 1, Facing( "press Fire1" ) );
		UICamera.hoveredObject = null;

		// Being hurt blocks turning even with cancelable set, until DamagedEnd.
		Run( "send Model DamagedStart" );
		animator.SetBool( "cancelable", true );
		Assert.Equal( 1, Facing( "press Fire1" ) );
		Run( "send Model DamagedEnd" );
		Assert.Equal( -1, Facing( "press Fire1" ) );
	}

	[Fact]
	public void AnimationEventsDriveTrailSoundHitboxAndMiss()
	{
		Lobby();
		Fight( false );
		var musa = Get<Musa>( "Player" );
		var hitbox = Get<CapsuleCollider>( "AttackCollider" );
		musa.combo = 5;
		// Fire2 faces right, so the trail spawned for the second sword swing is the right-hand
		// (_R) one.
		Run( "press Fire2", "play Model Attack.SwordAttack2", "send Model AttackStart" );
		string on = Run( "send Model AttackHitOn" );
		Assert.Contains( "Effect/guide_trail_S_attack_02_R(Clone)", on );
		Assert.Contains( "[sound] sword2\n", on );
		Assert.True( hitbox.enabled );

		// A hit between AttackHitOn and AttackHitOff raises the combo from 5 to 6 and keeps the
		// Miss label from showing.
		musa.OnHit();
		Assert.DoesNotContain( "Miss", Run( "send Model AttackHitOff" ) );
		Assert.False( hitbox.enabled );
		Assert.Equal( 6, musa.combo );

		// This swing lands on nothing, so AttackHitOff shows Miss and zeroes the combo; the label
		// hides between 0.9 s and 1.0 s later.
		Run( "play Model Attack.SwordAttack5", "send Model AttackStart" );
		Assert.Contains( "[sound] attack\n", Run( "send Model AttackHitOn" ) );
		Assert.Contains( "lbMiss: Miss", Run( "send Model AttackHitOff" ) );
		Assert.Equal( 0, musa.combo );
		Assert.DoesNotContain( "lbMiss", Run( "wait 0.9" ) );
		Assert.Contains( "lbMiss hidden", Run( "wait 0.1" ) );

		var animator = Get<Animator>( "Model" );
		Run( "send Model DamagedStart" );
		Assert.True( musa._isDamaged );
		Assert.False( animator.GetBool( "cancelable" ) );
		Run( "send Model DamagedEnd" );
		Assert.False( musa._isDamaged );
		Assert.True( animator.GetBool( "cancelable" ) );

		animator.SetBool( "dieChk", true );
		Run( "send Model DieStart" );
		Assert.False( animator.GetBool( "dieChk" ) );
	}

	[Fact]
	public void HitsRaiseTheComboWithTextLabelShakeAndSound()
	{
		Lobby();
		Fight( false );
		var musa = Get<Musa>( "Player" );
		var shake = Get<CameraShake>( "Main Camera" );
		// The first hit shakes the camera by 0.3; a hit while a shake of 0.1 is still running
		// leaves it at 0.1.
		musa.OnHit();
		Assert.Equal( 0.3f, shake.shake );
		shake.shake = 0.1f;
		musa.OnHit();
		Assert.Equal( 0.1f, shake.shake );

		string hits = "";
		// Hits three through nine play the success sound but show no combo label; the tenth shows
		// both the floating text and lbCombo.
		for( int i = 3; i <= 9; i++ )
			hits += Run( "send Player OnHit" );
		Assert.Contains( "[sound] attackSuccess", hits );
		Assert.DoesNotContain( "Combo", hits );

		string tenth = Run( "send Player OnHit" );
		Assert.Contains( "ComboText(Clone): Combo 10", tenth );
		Assert.Contains( "lbCombo: 10 Combo", tenth );
		Assert.Equal( 10, musa.maxCombo );
		// The floating text is gone within 1 s and the label within 2.1 s, by which time the shake
		// has settled with the camera back at x 0.
		Assert.Contains( "ComboText(Clone) hidden", Run( "wait 1" ) );
		Assert.Contains( "lbCombo hidden", Run( "wait 1.1" ) );
		Assert.True( shake.shake == 0 && shake.transform.position.x == 0 );

		// With the Miss text showing, a hit starts over at combo 1 rather than 11, while the best
		// stays 10.
		musa.setMissTextActive( true );
		Run( "send Player OnHit" );
		Assert.Equal( 1, musa.combo );
		Assert.Equal( 10, musa.maxCombo );
	}

	[Fact]
	public void DamageLowersHpUntilDeathOpensTheResult()
	{
		Lobby();
		Fight( false );
		var musa = Get<Musa>( "Player" );
		var model = GameObject.Find( "Model" ).renderer.material;
		musa.combo = 3;
		// Health starts at 100: 30 damage leaves 70, drawn as a 0.7 bar fill, zeroes the combo and
		// swaps the model's shader for under 3 s.
		string hit = Run( "send Player OnDamaged 30" );
		Assert.Contains( "lbHp: 70", hit );
		Assert.Contains( "fsHpBar: alpha 1, fill 0.7", hit );
		Assert.Contains( "[sound] damaged", hit );
		Assert.DoesNotContain( "lowHp", hit );
		Assert.Equal( 0, musa.combo );
		Assert.Equal( "MatCap/Vertex/Textured Add", model.shader.name );
		Run( "wait 3" );
		Assert.Equal( "Diffuse", model.shader.name );

		// 55 more leaves 15, low enough for the low-health sound and the damage overlay.
		string low = Run( "send Player OnDamaged 55" );
		Assert.Contains( "[sound] lowHp", low );
		Assert.Contains( "textureDamaged: alpha", low );

		// 40 more would reach -25, shown as 0; the result opens between 2.8 s and 3 s after death.
		string dead = Run( "send Player OnDamaged 40" );
		Assert.Contains( "lbHp: 0\n", dead );
		Assert.Contains( "[sound] died", dead );
		Assert.False( musa._isLive );
		Assert.DoesNotContain( "GameResult", Run( "wait 2.8" ) );
		Assert.Contains( "GameResult shown", Run( "wait 0.2" ) );
	}

	[Fact]
	public void MonstersAreStruckKilledAndScoredInWavesAndDamageTheHero()
	{
		Lobby();
		Run( "send UIMgr onStartClicked", "wait 0.1" );
		var monsters = Get<MonsterManager>( "_MonsterManager" );
		// Set before the tutorial closes, so a single kill ends the first wave.
		monsters.monstersPerWave = 1;
		Run( "send UIMgrInGame onTutorialOnOff false" );
		var musa = Get<Musa>( "Player" );
		Transform monster = GameObject.Find( "Monster" ).transform;
		float side = monster.position.x;
		// Fire1 faces left and Fire2 right, so the buttons are picked by the side the monster came
		// from.
		string face = side < 0 ? "press Fire1" : "press Fire2", away = side < 0 ? "press Fire2" : "press Fire1";
		while( Mathf.Abs( monster.position.x ) > monsters.reach )
			Run( "wait 0.1" );

		// A swing turned away from the monster misses and leaves the combo at 0.
		Run( away, "send Model AttackStart", "send Model AttackHitOn", "send Model AttackHitOff", "send Model AttackCancelable" );
		Assert.Equal( 0, musa.combo );

		// The facing hit knocks the monster back out of reach and counts one combo.
		Run( face, "send Model AttackStart", "send Model AttackHitOn" );
		Assert.Equal( 1, musa.AttackMissStatus );
		Assert.Equal( 1, musa.combo );
		Assert.True( Mathf.Abs( monster.position.x ) > monsters.reach );
		Run( "send Model AttackHitOff", "send Model AttackCancelable" );

		while( Mathf.Abs( monster.position.x ) > monsters.reach )
			Run( "wait 0.1" );
		// A second hit once it is back in reach kills it for 100 points and, with one monster a
		// wave, moves to stage 2.
		string killed = Run( face, "send Model AttackStart", "send Model AttackHitOn" );
		Assert.Contains( "Monster hidden", killed );
		Assert.Contains( "lbScore: 100", killed );
		Assert.Equal( 2, Get<Stage>( "_MonsterManager" ).stageLevel );

		// Within four more seconds the hero loses 10 health, from 100 to 90.
		Assert.Contains( "lbHp: 90", Run( "send Model AttackHitOff", "wait 4" ) );
	}
}
