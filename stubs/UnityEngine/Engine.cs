// Stand-in for the Unity engine (UnityEngine), not the real thing: one in-memory scene of GameObjects and a
// frame loop on a simulated clock, with only the members that the game's scripts and the example host call.
// Engine is the host's side of it: levels, frames, input and what was printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		static List<(string name, Action build)> levels = new List<(string, Action)>();
		internal static List<GameObject> scene = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		static List<(double at, Action act)> timers = new List<(double, Action)>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static string pendingLevel;
		internal static double clock, scaledClock;
		static int frame;

		// What the engine and the plug-ins printed since the host last read it.
		public static List<string> Output = new List<string>();

		public static IReadOnlyList<GameObject> Objects => scene;

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator it;
			public double until;
			public int frame;
		}

		public static void AddLevel( string name, Action build ) => levels.Add( ( name, build ) );

		public static void Start( string level ) => Load( level );

		// A prefab or asset: kept out of the scene, neither found nor updated.
		public static GameObject Prefab( string name )
		{
			var go = new GameObject( name );
			scene.Remove( go );
			return go;
		}

		public static void Press( string button ) => Input.button = button;

		public static void Touch( float x, float y ) => Input.touches.Add( new Touch { position = new Vector2( x, y ), phase = TouchPhase.Began } );

		public static void Focus()
		{
			foreach( var b in Behaviours() )
				Call( b, "OnApplicationFocus", true );
		}

		public static void Frame( float dt )
		{
			frame++;
			clock += dt;
			scaledClock += dt * Time.timeScale;
			Time.deltaTime = dt * Time.timeScale;
			foreach( var b in Behaviours() )
				if( !b.awoken && Alive( b ) ) { b.awoken = true; Call( b, "Awake" ); }
			foreach( var b in Behaviours() )
				if( !b.started && b.enabled && Alive( b ) ) { b.started = true; Call( b, "Start" ); }
			foreach( var b in Behaviours() )
				if( b.started && b.enabled && Alive( b ) ) Call( b, "Update" );
			foreach( var r in routines.ToList() )
			{
				// One started this frame has already run its first step.
				if( r.frame == frame || scaledClock + 1e-6 < r.until )
					continue;
				if( !Alive( r.owner ) || !Step( r ) )
					routines.Remove( r );
			}
			foreach( var t in timers.Where( t => t.at <= clock + 1e-6 ).ToList() )
			{
				timers.Remove( t );
				Guard( t.act );
			}
			Input.button = null;
			Input.touches.Clear();
			if( pendingLevel != null )
				Load( pendingLevel );
		}

		static void Load( string name )
		{
			pendingLevel = null;
			int i = levels.FindIndex( l => string.Equals( l.name, name, StringComparison.OrdinalIgnoreCase ) );
			if( i < 0 )
			{
				Print( "[error] no level " + name );
				return;
			}
			scene = new List<GameObject>();
			routines.Clear();
			timers.Clear();
			Application.loadedLevel = i;
			Print( "[level] " + levels[i].name );
			levels[i].build();
		}

		static List<MonoBehaviour> Behaviours() => scene.Where( g => g.activeInHierarchy ).SelectMany( g => g.components.OfType<MonoBehaviour>() ).ToList();

		static bool Alive( Component c ) => !c.gameObject.destroyed && c.gameObject.activeInHierarchy;

		internal static void Print( string line ) => Output.Add( line );

		internal static void After( float seconds, Action act ) => timers.Add( ( clock + seconds, act ) );

		internal static void StartRoutine( MonoBehaviour owner, IEnumerator it )
		{
			var r = new Routine { owner = owner, it = it, frame = frame };
			if( it != null && Step( r ) )
				routines.Add( r );
		}

		static bool Step( Routine r )
		{
			bool more = false;
			Guard( () => more = r.it.MoveNext() );
			// Any yield other than WaitForSeconds, WaitForEndOfFrame included, resumes on the next
			// frame here; Unity runs WaitForEndOfFrame at the end of the same frame.
			r.until = more && r.it.Current is WaitForSeconds w ? scaledClock + w.seconds : 0;
			return more;
		}

		// Calls a script's method by name as Unity does: private ones too, with the argument when it takes one;
		// none found is ignored. An exception is printed, and the frame goes on.
		internal static object Call( object target, string name, params object[] args )
		{
			var key = ( target.GetType(), name, args.Length );
			if( !methods.TryGetValue( key, out MethodInfo m ) )
			{
				var all = target.GetType().GetMethods( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance ).Where( x => x.Name == name );
				m = methods[key] = all.FirstOrDefault( x => x.GetParameters().Length == args.Length ) ?? all.FirstOrDefault( x => x.GetParameters().Length == 0 );
			}
			object result = null;
			if( m != null )
				Guard( () => result = m.Invoke( target, m.GetParameters().Length == 0 ? null : args ) );
			return result;
		}

		static void Guard( Action act )
		{
			try
			{
				try { act(); }
				catch( TargetInvocationException e ) { ExceptionDispatchInfo.Capture( e.InnerException ).Throw(); }
			}
			catch( Exception e )
			{
				Print( "[exception] " + e );
			}
		}
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// Casts to GameObject, so passing a component throws here, and copies only this object's
		/// own components, not its children; Unity clones a component's object and the whole
		/// hierarchy.
		/// </summary>
		public static Object Instantiate( Object original )
		{
			var go = (GameObject)original;
			var copy = new GameObject( go.name + "(Clone)" ) { tag = go.tag };
			copy.transform.position = go.transform.position;
			copy.transform.rotation = go.transform.rotation;
			foreach( var c in go.components.Where( c => !( c is Transform ) ) )
			{
				var k = (Component)c.MemberwiseClone();
				k.gameObject = copy;
				if( k is MonoBehaviour b )
					b.awoken = b.started = false;
				copy.components.Add( k );
			}
			return copy;
		}

		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation )
		{
			var copy = (GameObject)Instantiate( original );
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy( Object obj ) => Destroy( obj, 0f );

		public static void Destroy( Object obj, float t )
		{
			// Only GameObjects are removed here; destroying a component does nothing, whereas
			// Unity removes that component.
			if( obj is GameObject go )
				Engine.After( t, () => go.Remove() );
		}

		public override string ToString() => name;
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool destroyed;
		bool active = true;

		public GameObject( string name )
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add( this );
		}

		public Renderer renderer => GetComponent<Renderer>();

		public bool activeSelf => active;

		public bool activeInHierarchy => active && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy );

		/// <summary>
		/// Only sets a flag; Unity also calls OnEnable and OnDisable on the object's behaviours.
		/// </summary>
		public void SetActive( bool value ) => active = value;

		public T AddComponent<T>() where T : Component
		{
			var c = Activator.CreateInstance<T>();
			c.gameObject = this;
			components.Add( c );
			return c;
		}

		public T GetComponent<T>() where T : Component => (T)GetComponent( typeof( T ) );

		public Component GetComponent( Type type ) => components.FirstOrDefault( type.IsInstanceOfType );

		public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>() where T : Component => GetComponent<T>() ?? transform.children.Select( c => c.gameObject.GetComponentInChildren<T>() ).FirstOrDefault( c => c != null );

		public void SendMessage( string methodName ) => SendMessage( methodName, new object[0] );

		public void SendMessage( string methodName, object value ) => SendMessage( methodName, new[] { value } );

		void SendMessage( string methodName, object[] args )
		{
			// A name that no behaviour has is silently ignored here; Unity's default SendMessage
			// logs an error when there is no receiver.
			foreach( var b in GetComponents<MonoBehaviour>() )
				Engine.Call( b, methodName, args );
		}

		internal void Remove()
		{
			destroyed = true;
			Engine.scene.Remove( this );
			transform.parent = null;
			foreach( var child in transform.children.ToList() )
				child.gameObject.Remove();
		}

		public static GameObject Find( string name ) => Engine.scene.FirstOrDefault( g => g.name == name && g.activeInHierarchy );

		public static GameObject FindGameObjectWithTag( string tag ) => Engine.scene.FirstOrDefault( g => g.tag == tag && g.activeInHierarchy );
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public AudioSource audio => GetComponent<AudioSource>();

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		public Component GetComponent( Type type ) => gameObject.GetComponent( type );
	}

	public class Transform : Component
	{
		/// <summary>
		/// A world position only: moving a parent leaves its children where they are, unlike Unity.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		/// <summary>
		/// A plain field that rotation does not change, whereas in Unity forward follows the
		/// rotation.
		/// </summary>
		public Vector3 forward = new Vector3( 0, 0, 1 );
		internal List<Transform> children = new List<Transform>();
		Transform parentTr;

		public Transform parent
		{
			get { return parentTr; }
			set
			{
				parentTr?.children.Remove( this );
				parentTr = value;
				value?.children.Add( this );
			}
		}
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				bool was = on;
				on = value;
				if( value && !was )
					Enabled();
			}
		}

		internal virtual void Enabled() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine( IEnumerator routine ) => Engine.StartRoutine( this, routine );

		public void StartCoroutine( string methodName ) => Engine.StartRoutine( this, Engine.Call( this, methodName ) as IEnumerator );

		/// <summary>
		/// The delay runs on the unscaled clock here, so timeScale does not affect it; in Unity,
		/// Invoke's delay follows scaled time.
		/// </summary>
		public void Invoke( string methodName, float time ) => Engine.After( time, () => { if( !gameObject.destroyed ) Engine.Call( this, methodName ); } );
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds( float seconds ) => this.seconds = seconds;
	}

	public class WaitForEndOfFrame { }
}
