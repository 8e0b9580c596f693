using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tests share one engine, so they run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Each test is a new launch: the statics of the game, the stand-ins and the host start anew, then the host
// builds "Intro" as the example does.
public abstract class GameTest
{
	protected unsafe GameTest()
	{
		var assemblies = new[] { typeof( Musa ).Assembly, typeof( GameObject ).Assembly, typeof( Host ).Assembly };
		var types = assemblies.SelectMany( a => a.GetTypes() ).Where( t => !t.ContainsGenericParameters && !t.Name.StartsWith( "<" ) ).ToList();
		types.AddRange( types.Select( t => t.BaseType ).Where( b => b != null && b.IsConstructedGenericType && assemblies.Contains( b.Assembly ) ).Distinct().ToList() );
		foreach( var type in types )
		{
			foreach( var f in type.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic ) )
				if( !f.IsLiteral && !f.IsInitOnly )
					f.SetValue( null, null );
			// Reflection will not run a type initializer twice; a call through its pointer does.
			if( type.TypeInitializer != null )
				( (delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer() )();
		}
		Host.Start();
	}

	// Runs the commands as the example does and returns what they printed, a line each.
	protected static string Run( params string[] commands )
	{
		string output = string.Concat( commands.SelectMany( Host.Run ).Select( line => line + "\n" ) );
		Assert.DoesNotContain( "[exception]", output );
		Assert.DoesNotContain( "cannot run", output );
		return output;
	}

	protected static string Lobby() => Run( "wait 0.2" );

	// Enters the fight and closes the tutorial; with walk false the monsters stay where they appear.
	protected static string Fight( bool walk = true, string enter = "send UIMgr onStartClicked" )
	{
		string output = Run( enter, "wait 0.1" );
		if( !walk )
			Get<MonsterManager>( "_MonsterManager" ).speed = 0;
		return output + Run( "send UIMgrInGame onTutorialOnOff false" );
	}

	protected static T Get<T>( string name ) where T : Component => GameObject.Find( name ).GetComponent<T>();
}
