using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

// The game started the way the host's Program starts it (the same Host.Session: options, scenes, actions),
// in process. Host, Game and Stubs are loaded into a fresh collectible AssemblyLoadContext per session, so
// each session has fresh statics, as after Unity's domain reload; the save folder is what outlives it.
sealed class GameSession : IDisposable
{
    sealed class Context : AssemblyLoadContext
    {
        public Context() : base("game session", isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            return name.Name == "Host" || name.Name == "Game" || name.Name == "Stubs"
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"))
                : null;
        }
    }

    readonly Context context = new Context();
    readonly object session;

    public string SaveFolder { get; }
    // What the game printed while it started (the loading screen, sign-in).
    public string Started { get; }
    // Debug.Log output, for a failing assertion's message.
    public StringWriter Log { get; } = new StringWriter();

    // Starts the game with --save folder and the further options.
    public GameSession(string folder, params string[] options)
    {
        SaveFolder = folder;
        var args = new List<string> { "--save", folder };
        args.AddRange(options);
        session = Activator.CreateInstance(Type("Host.Session"), args.ToArray(), Log);
        Started = Call("Start");
    }

    // One player action line (as on the host's standard input); returns what it printed.
    public string Do(string action)
    {
        return Call("Do", action);
    }

    // A static field or property of a type in this session, e.g. ("SIS.Billing", "PayForTests", true).
    public void SetStatic(string type, string member, object value)
    {
        Type t = Type(type);
        FieldInfo f = t.GetField(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        if (f != null) f.SetValue(null, value);
        else t.GetProperty(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    // A PlayerPrefs value as this device holds it now (int, float or string), or null when unset.
    public object Pref(string key)
    {
        var values = (Dictionary<string, object>)Type("UnityEngine.PlayerPrefs")
            .GetProperty("Values", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        object value;
        return values.TryGetValue(key, out value) ? value : null;
    }

    // The game server's store (JSON) in the save folder.
    public string Store
    {
        get { return File.ReadAllText(Path.Combine(SaveFolder, "gamesparks_store.json")); }
    }

    public Type Type(string name)
    {
        foreach (string assembly in new[] { "Host", "Game", "Stubs" })
        {
            Type t = context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name);
            if (t != null) return t;
        }
        throw new TypeLoadException(name);
    }

    string Call(string method, params object[] args)
    {
        try { return (string)session.GetType().GetMethod(method).Invoke(session, args); }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    public void Dispose()
    {
        context.Unload();
    }
}

// A test with its own empty save folder, removed afterwards.
public abstract class GameTest : IDisposable
{
    protected readonly string Save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(Save)) Directory.Delete(Save, true);
    }
}
