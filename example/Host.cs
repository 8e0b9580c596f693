// The example host: plays the part that Unity and the game's scenes play. It builds each level in code, with
// the fields that its scene would wire, runs frames of 1/30 s, and takes commands, one a line:
//   wait S | send OBJECT METHOD [ARG] | press Fire1|Fire2 | touch X Y | play OBJECT STATE | focus
// After each command it prints what changed on the screen and what the engine and plug-ins printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	/// <summary>
	/// One frame is 1/30 s; "wait S" turns seconds into a count of these frames, so "wait 0.2" runs
	/// 6 frames and "wait 1" runs 30.
	/// </summary>
	const float Step = 1f / 30f;

	public static void Main()
	{
		// The first level is loaded and built before any frame runs; the wait that follows lets
		// its scripts get their Awake and Start and prints what they did before the first command
		// is read.
		Start();
		Print( Run( "wait 0.2" ) );
		string line;
		// Reads until end of input; blank lines are skipped, so they never reach Run.
		while( ( line = Console.ReadLine() ) != null )
			if( line.Trim() != "" )
				Print( Run( line ) );
	}

	static void Print( List<string> lines ) => lines.ForEach( Console.WriteLine );

	/// <summary>
	/// Levels are matched by name without regard to case, and each level's place in this order is
	/// the Application.loadedLevel it sets: Intro 0, Lobby 1, newPublicMain 2.
	/// </summary>
	public static void Start()
	{
		Engine.AddLevel( "Intro", () => Obj( "IntroManager" ).AddComponent<IntroManager>() );
		Engine.AddLevel( "Lobby", Lobby );
		Engine.AddLevel( "newPublicMain", Fight );
		Engine.Start( "Intro" );
	}

	// Runs one command and its frames; returns what changed.
	public static List<string> Run( string command )
	{
		// Keeps the scene list itself; loading a level swaps in a new list, so comparing
		// references after the frames tells whether a level was loaded.
		var scene = Engine.Objects;
		// Snapshot of what every object shows before the command, compared after its frames to
		// report only changes.
		var before = Engine.Objects.ToDictionary( g => g, Show );
		// Empty entries are dropped, so extra spaces between words are harmless; an empty command
		// leaves w empty and is reported as "cannot run".
		string[] w = command.Trim().Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		// Every command but wait runs one frame, so its effect is seen: a press sets the button
		// for that frame only, since each frame clears input at its end.
		int frames = 1;
		try
		{
			switch( w[0] )
			{
				// "wait 0.01" rounds to 0 frames and runs nothing; the parse is culture-invariant,
				// so the decimal point is always a dot.
				case "wait": frames = (int)Math.Round( float.Parse( w[1], CultureInfo.InvariantCulture ) / Step ); break;
				case "send": Send( w ); break;
				case "press": Engine.Press( w[1] ); break;
				case "touch": Engine.Touch( float.Parse( w[1], CultureInfo.InvariantCulture ), float.Parse( w[2], CultureInfo.InvariantCulture ) ); break;
				// A missing or hidden object makes Find return null, which ends up as "cannot
				// run".
				case "play": GameObject.Find( w[1] ).GetComponent<Animator>().Play( w[2] ); break;
				case "focus": Engine.Focus(); break;
				default: return new List<string> { "unknown command: " + command };
			}
		}
		catch( Exception e ) when( e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException )
		{
			// Only missing words, unparsable numbers and objects not found are turned into this
			// line; no frame runs for a command that fails here.
			return new List<string> { "cannot run: " + command };
		}
		for( int i = 0; i < frames; i++ )
			Engine.Frame( Step );

		// The engine's output is copied and then cleared, so each command reports only what was
		// printed during its own frames.
		var lines = new List<string>( Engine.Output );
		Engine.Output.Clear();
		// After a level load the old snapshot holds objects of the discarded scene; clearing it
		// reports every object of the new level as new and none of the old ones as hidden.
		if( scene != Engine.Objects )
			before.Clear();
		// Old objects come first, then any new ones; Distinct keeps each object that is in both to
		// one line.
		foreach( var go in before.Keys.Concat( Engine.Objects ).Distinct() )
		{
			string was = before.TryGetValue( go, out string s ) ? s : null;
			string now = Engine.Objects.Contains( go ) ? Show( go ) : null;
			// null stands for hidden or gone and "" for shown with nothing to print: an inactive
			// GameResult that is activated prints "GameResult shown", lbScore going from "0" to
			// "100" prints "lbScore: 100", and a destroyed object prints "hidden".
			if( was != now )
				lines.Add( go.name + ( now == null ? " hidden" : now == "" ? " shown" : ": " + now ) );
		}
		return lines;
	}

	static void Send( string[] w )
	{
		// A missing object leaves go null and the SendMessage below throws, which Run reports as
		// "cannot run".
		GameObject go = GameObject.Find( w[1] );
		// Without an argument the method is called with none.
		if( w.Length < 4 )
		{
			go.SendMessage( w[2] );
			return;
		}
		// With an argument, the first one-parameter method of that name on any of the object's
		// behaviours, private ones included, decides the argument's type: "send UIMgrInGame
		// onTutorialOnOff false" passes the bool false.
		var method = go.GetComponents<MonoBehaviour>().SelectMany( b => b.GetType().GetMethods( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ) )
			.FirstOrDefault( m => m.Name == w[2] && m.GetParameters().Length == 1 );
		// When no such method is found, the argument goes as the raw string.
		Type type = method == null ? typeof( string ) : method.GetParameters()[0].ParameterType;
		go.SendMessage( w[2], Convert.ChangeType( w[3], type, CultureInfo.InvariantCulture ) );
	}

	// What an object shows: null when hidden, its text, a widget's alpha and fill, where a plain object stands
	// away from the origin, or "" when it only shows.
	static string Show( GameObject go )
	{
		// An object whose parent is inactive counts as hidden as well, so deactivating a parent
		// reports each of its children as hidden.
		if( !go.activeInHierarchy )
			return null;
		// A UILabel is also a UIWidget, so labels are tested first to print their text rather than
		// their alpha; a disabled label, text or widget counts as hidden.
		var label = go.GetComponent<UILabel>();
		if( label != null )
			return label.enabled ? label.text : null;
		var text = go.GetComponent<GUIText>();
		if( text != null )
			return text.enabled ? text.text : null;
		var widget = go.GetComponent<UIWidget>();
		if( widget != null )
			return !widget.enabled ? null : string.Format( CultureInfo.InvariantCulture, "alpha {0:0.##}", widget.alpha ) + ( widget is UISprite sprite ? string.Format( CultureInfo.InvariantCulture, ", fill {0:0.##}", sprite.fillAmount ) : "" );
		var at = go.transform.position;
		// Only an object holding nothing but its Transform reports where it stands, and only when
		// it is away from the origin; monsters are such objects, so each of their moves shows as a
		// change.
		return go.GetComponents<Component>().Length == 1 && ( at.x != 0 || at.y != 0 || at.z != 0 ) ? "at " + at : "";
	}

	/// <summary>
	/// A null parent makes a root object; passing active false creates it hidden, so Find cannot
	/// reach it and Show reports it as hidden.
	/// </summary>
	static GameObject Obj( string name, GameObject parent = null, bool active = true )
	{
		var go = new GameObject( name );
		go.transform.parent = parent?.transform;
		go.SetActive( active );
		return go;
	}

	/// <summary>
	/// Creates a child object named name that holds a new T.
	/// </summary>
	static T Add<T>( string name, GameObject parent ) where T : Component => Obj( name, parent ).AddComponent<T>();

	static UILabel Label( string name, GameObject parent, string text = "" )
	{
		var label = Add<UILabel>( name, parent );
		label.text = text;
		return label;
	}

	/// <summary>
	/// A null name gives a null clip, which keeps an empty slot in a sound array.
	/// </summary>
	static AudioClip Clip( string name ) => name == null ? null : new AudioClip { name = name };

	static void Lobby()
	{
		var ui = Obj( "UIMgr" ).AddComponent<UiMgr>();
		var main = ui.ACMenuMain = Obj( "ACMenuMain" );
		ui.lbHighScore = Label( "lbHighScore", main );
		ui.iOSPanel = Obj( "iOSPanel", main );
		ui.Button_RemoveAd_ = Obj( "Button_RemoveAd", main );
		ui.CheatButton = Obj( "CheatButton", main );
		ui.ReviewButton_ = Obj( "ReviewButton", main );
		ui.Button_Quit_ = Obj( "Button_Quit", main );
		// The exit popup and the upgrade menu start inactive, and with them every label below
		// them.
		ui.PopupExit_ = Obj( "PopupExit", null, false );
		var up = ui.ACMenuUpgrade = Obj( "ACMenuUpgrade", null, false );
		ui.lbHealthLevel = Label( "lbHealthLevel", up );
		ui.lbPowerLevel = Label( "lbPowerLevel", up );
		ui.lbHealthPoint = Label( "lbHealthPoint", up );
		ui.lbPowerPoint = Label( "lbPowerPoint", up );
		ui.lbPoints = Label( "lbPoints", up );
		ui.lbHealthAddPoint = Label( "lbHealthAddPoint", up );
		ui.lbPowerAddPoint = Label( "lbPowerAddPoint", up );
		ui.lbHealthCost = Label( "lbHealthCost", up );
		ui.lbPowerCost = Label( "lbPowerCost", up );
		ui.bgHealthBuyDisable = Add<UISprite>( "bgHealthBuyDisable", up );
		ui.bgPowerBuyDisable = Add<UISprite>( "bgPowerBuyDisable", up );
	}

	static void Fight()
	{
		var cam = Obj( "Main Camera" );
		cam.tag = "MainCamera";
		// CameraShake takes its rest position in Start, which runs on the first frame, after this
		// position is set.
		cam.transform.position = new Vector3( 0, 10, 0 );
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraShake>();

		var monsters = Obj( "_MonsterManager" );
		monsters.AddComponent<MonsterManager>();
		// MonsterManager finds Stage on its own object, and UIMgrInGame finds this object by the
		// name "_MonsterManager".
		monsters.AddComponent<Stage>();

		var uimgr = Obj( "UIMgrInGame" ).AddComponent<UIMgrInGame>();
		uimgr.Tutorial = Obj( "Tutorial", uimgr.gameObject );

		var scorePanel = Obj( "ScorePanel" );
		// MonsterManager finds the score panel by this tag, and finds the hero by the name
		// "Player".
		scorePanel.tag = "ScorePanel";
		scorePanel.AddComponent<ScorePanelUI>().lbScore = Label( "lbScore", scorePanel, "0" );

		var player = Obj( "Player" );
		var musa = player.AddComponent<Musa>();
		var bgm = player.AddComponent<AudioSource>();
		bgm.clip = Clip( "bgm" );
		bgm.playOnAwake = false;
		var model = Obj( "Model", player );
		model.AddComponent<Animator>().SetBool( "cancelable", true );
		model.AddComponent<MusaAnimationChk>()._musa = musa;
		model.AddComponent<Renderer>();
		musa.vanhelsingModel = model;
		musa._defaultCollider = Obj( "DefaultCollider", player );
		musa._attackCollider = Obj( "AttackCollider", player );
		// The attack collider starts off; MonsterManager takes its enabled state to mean a swing
		// is on.
		musa._attackCollider.AddComponent<CapsuleCollider>().enabled = false;
		musa.invincibleTr = Obj( "Invincible", player ).transform;
		musa.guideTrailTr = Obj( "GuideTrail", player ).transform;
		musa.acAttack = Clip( "attack" );
		musa.acAttackSuccess = Clip( "attackSuccess" );
		// Ten slots, with the ones at index 4 and 7 left null.
		musa.acAttackSounds = new[] { "sword1", "sword2", "sword3", "sword4", null, "kick1", "kick2", null, "damaged", "died" }.Select( Clip ).ToArray();
		musa.asLowHp = Add<AudioSource>( "LowHpSound", player );
		musa.asLowHp.clip = Clip( "lowHp" );
		musa.asLowHp.enabled = false;
		musa.invincibleMaterial = new Material();

		var hud = Obj( "HUD" );
		musa.lbHp = Label( "lbHp", hud );
		musa.fsHpBar = Add<UISprite>( "fsHpBar", hud );
		musa.textureDamaged = Add<UITexture>( "textureDamaged", hud );
		musa.textureDamaged.enabled = false;
		musa.lbCombo = Add<GUIText>( "lbCombo", hud );
		musa.lbMissLabel = Label( "lbMiss", hud, "Miss" ).gameObject;
		musa.lbMissLabel.SetActive( false );

		// A prefab stays out of the scene, so it is never updated or printed; only its copies are.
		var comboText = Engine.Prefab( "ComboText" );
		comboText.AddComponent<UILabel>();
		comboText.AddComponent<ComboText>();
		musa.Prefab_ComboText_ = comboText;

		// The result screen and its labels start hidden.
		var result = musa.gameResult = Obj( "GameResult", null, false );
		var restart = result.AddComponent<RestartUI>();
		restart.lbMonsterScore = Label( "lbMonsterScore", result );
		restart.lbWaveScore = Label( "lbWaveScore", result );
		restart.lbComboScore = Label( "lbComboScore", result );
		restart.lbTotalScore = Label( "lbTotalScore", result );
		restart.lbMonsterCount = Label( "lbMonsterCount", result );
		restart.lbWaveCount = Label( "lbWaveCount", result );
		restart.lbComboCount = Label( "lbComboCount", result );
		restart.lbGoldPoint = Label( "lbGoldPoint", result );
		restart.Btn_Restart_ = Obj( "Btn_Restart", result );
		restart.Btn_End_ = Obj( "Btn_End", result );
	}
}
