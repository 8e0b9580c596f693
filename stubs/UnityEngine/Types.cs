// Stand-in for the Unity engine (UnityEngine), not the real thing: math, input, time, audio, rendering, physics,
// PlayerPrefs, Resources and Social in plain form, with only the members that the game's scripts call.
// Nothing is drawn or heard: a sound played, a URL opened and a log line are printed for the host.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2( float x, float y ) { this.x = x; this.y = y; }

		public static implicit operator Vector3( Vector2 v ) => new Vector3( v.x, v.y, 0 );
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 up => new Vector3( 0, 1, 0 );

		public static Vector3 operator +( Vector3 a, Vector3 b ) => new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );

		public static Vector3 operator -( Vector3 a, Vector3 b ) => new Vector3( a.x - b.x, a.y - b.y, a.z - b.z );

		public static Vector3 operator *( Vector3 a, float d ) => new Vector3( a.x * d, a.y * d, a.z * d );

		public static Vector3 Lerp( Vector3 a, Vector3 b, float t ) => a + ( b - a ) * Mathf.Clamp01( t );

		public override string ToString() => string.Format( "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z );
	}

	// Kept as Euler angles: nothing here turns by it.
	public struct Quaternion
	{
		public float x, y, z;

		public static Quaternion identity => new Quaternion();

		public static Quaternion Euler( float x, float y, float z ) => new Quaternion { x = x, y = y, z = z };
	}

	public struct Color
	{
		public float r, g, b;

		public static Color green => new Color { g = 1 };
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;

		public static float Abs( float f ) => Math.Abs( f );

		public static float Clamp01( float f ) => Math.Clamp( f, 0, 1 );
	}

	// Seeded, so that runs repeat.
	public static class Random
	{
		static System.Random rng = new System.Random( 1 );

		public static int Range( int min, int max ) => rng.Next( min, max );

		public static float Range( float min, float max ) => min + (float)rng.NextDouble() * ( max - min );

		public static Vector3 insideUnitSphere => new Vector3( Range( -1f, 1f ), Range( -1f, 1f ), Range( -1f, 1f ) ) * 0.57f;
	}

	// Real time is the host's frames; deltaTime and WaitForSeconds are scaled by timeScale.
	public static class Time
	{
		public static float deltaTime;

		public static float timeScale = 1f;

		public static float realtimeSinceStartup => (float)Engine.clock;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// Set by the host for one frame.
	public static class Input
	{
		internal static string button;
		internal static List<Touch> touches = new List<Touch>();

		public static bool GetButtonDown( string buttonName ) => button == buttonName;

		public static int touchCount => touches.Count;

		public static Touch GetTouch( int index ) => touches[index];
	}

	public static class Screen
	{
		public static int width => 1280;

		public static int height => 720;
	}

	public static class Application
	{
		public static int loadedLevel;

		// Swaps the level at the end of the frame.
		public static void LoadLevel( string name ) => Engine.pendingLevel = name;

		public static void OpenURL( string url ) => Engine.Print( "[url] " + url );
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt( string key ) => ints.TryGetValue( key, out int v ) ? v : 0;

		public static void SetInt( string key, int value ) => ints[key] = value;
	}

	// The game's art is not here: each load gives a blank placeholder of the asked type, named after the path.
	public static class Resources
	{
		public static Object Load( string path ) => Load<GameObject>( path );

		public static T Load<T>( string path ) where T : Object
		{
			if( typeof( T ) == typeof( GameObject ) )
				return Engine.Prefab( path ) as T;
			T asset = Activator.CreateInstance<T>();
			asset.name = path;
			return asset;
		}
	}

	public static class Debug
	{
		public static void Log( object message ) => Engine.Print( "[log] " + message );

		public static void DrawRay( Vector3 start, Vector3 dir, Color color ) { }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;

		public void Play()
		{
			if( clip != null )
				Engine.Print( "[sound] " + clip.name );
		}

		public void PlayOneShot( AudioClip clip, float volumeScale )
		{
			if( clip != null )
				Engine.Print( "[sound] " + clip.name );
		}

		internal override void Enabled()
		{
			if( playOnAwake )
				Play();
		}
	}

	public class Texture : Object { }

	public class Shader : Object
	{
		public static Shader Find( string name ) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;

		public void SetTexture( string propertyName, Texture texture ) { }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class CapsuleCollider : Collider { }

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	public struct AnimatorStateInfo
	{
		public int nameHash;
	}

	// Keeps its parameters and the state that the host last played; no controller runs.
	public class Animator : Behaviour
	{
		public float speed = 1;
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, int> ints = new Dictionary<string, int>();
		int state;

		public bool GetBool( string name ) => bools.TryGetValue( name, out bool v ) && v;

		public void SetBool( string name, bool value ) => bools[name] = value;

		public void SetTrigger( string name ) => bools[name] = true;

		public int GetInteger( string name ) => ints.TryGetValue( name, out int v ) ? v : 0;

		public void SetInteger( string name, int value ) => ints[name] = value;

		public void Play( string stateName ) => state = StringToHash( stateName );

		public AnimatorStateInfo GetCurrentAnimatorStateInfo( int layerIndex ) => new AnimatorStateInfo { nameHash = state };

		public static int StringToHash( string name )
		{
			uint h = 2166136261;
			foreach( char c in name )
				h = ( h ^ c ) * 16777619;
			return (int)h;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	// Looks straight down at the ground; the middle of the screen is above x = 0.
	public class Camera : Behaviour
	{
		public static Camera main => GameObject.FindGameObjectWithTag( "MainCamera" )?.GetComponent<Camera>();

		public Ray ScreenPointToRay( Vector3 position ) => new Ray
		{
			origin = new Vector3( ( position.x - Screen.width / 2f ) / 100f, transform.position.y, ( position.y - Screen.height / 2f ) / 100f ),
			direction = new Vector3( 0, -1, 0 )
		};
	}

	// The only collider is the ground, the plane y = 0.
	public static class Physics
	{
		public static bool Raycast( Ray ray, out RaycastHit hitInfo, float maxDistance )
		{
			hitInfo = new RaycastHit();
			if( ray.direction.y >= 0 || ray.origin.y < 0 )
				return false;
			float distance = ray.origin.y / -ray.direction.y;
			hitInfo.point = ray.origin + ray.direction * distance;
			return distance <= maxDistance;
		}
	}

	// Goes through the active platform, which a plug-in sets.
	public static class Social
	{
		public static ISocialPlatform Active;

		public static ILocalUser localUser => Active.localUser;

		public static void ReportScore( long score, string board, Action<bool> callback ) => Active.ReportScore( score, board, callback );

		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate( Action<bool> callback );
		void LoadFriends( Action<bool> callback );
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore( long score, string board, Action<bool> callback );
		void ShowLeaderboardUI();
	}
}
