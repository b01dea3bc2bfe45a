// Stand-in for PUN classic's PhotonView (global namespace): the network identity of a GameObject.
// Views get an ID when they wake, numbered from 1 in each run (the scene's views wake in the same
// order on every device, so their IDs agree between devices, as a scene's fixed view IDs do); an
// RPC reaches the [PunRPC] methods of the view's scripts that take the sent arguments (plus a
// trailing PhotonMessageInfo when they ask for it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static int lastViewId;

    public int ownerId;
    public List<Component> ObservedComponents = new List<Component>();

    // The project's own ViewSynchronization (src/ServerConnSerializationOptions.S.cs) is assigned
    // here; the stand-in library cannot name that type, so it keeps the value as an Enum.
    public Enum synchronization;

    int id;

    public int viewID
    {
        get => id;
        set
        {
            if (id != 0 && views.TryGetValue(id, out var v) && v == this) views.Remove(id);
            id = value;
            if (id != 0) views[id] = this;
        }
    }

    // Scene views (owner 0) belong to the master client.
    public bool isMine => ownerId == PhotonNetwork.player.ID || ownerId == 0 && PhotonNetwork.isMasterClient;

    public PhotonPlayer owner => ownerId == 0 ? PhotonNetwork.masterClient
        : PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ownerId);

    void Awake()
    {
        if (id == 0) viewID = ++lastViewId;
    }

    void OnDestroy()
    {
        if (views.TryGetValue(id, out var v) && v == this) views.Remove(id);
    }

    // A new run (PhotonNetwork.Reset): the numbering starts again.
    internal static void Reset()
    {
        views.Clear();
        lastViewId = 0;
    }

    public static PhotonView Get(Component component) => component.GetComponent<PhotonView>();

    public static PhotonView Get(GameObject gameObj) => gameObj.GetComponent<PhotonView>();

    public static PhotonView Find(int viewID) => views.TryGetValue(viewID, out var v) && v != null ? v : null;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
        PhotonNetwork.RPC(this, methodName, target, parameters ?? new object[0]);

    // Runs the named [PunRPC] method on each script of this view's GameObject that has one taking
    // these arguments.
    internal void Execute(string methodName, object[] args, PhotonPlayer sender)
    {
        var info = new PhotonMessageInfo(sender, Time.realtimeSinceStartup, this);
        bool found = false;
        foreach (var script in GetComponents<UnityEngine.MonoBehaviour>())
        {
            var method = RpcMethods(script.GetType(), methodName).FirstOrDefault(m => Fits(m, args, false) || Fits(m, args, true));
            if (method == null) continue;
            found = true;
            var callArgs = Fits(method, args, false) ? args : args.Append(info).ToArray();
            try
            {
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, script);
            }
        }
        if (!found) Debug.LogError($"PhotonView with ID {viewID} has no method \"{methodName}\" marked with the [PunRPC] attribute that takes {args.Length} parameter(s).");
    }

    static IEnumerable<MethodInfo> RpcMethods(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        var seen = new HashSet<MethodInfo>();
        for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(flags))
                if (m.Name == name && !m.IsAbstract && m.IsDefined(typeof(PunRPC), true) && seen.Add(m.GetBaseDefinition()))
                    yield return m;
    }

    static bool Fits(MethodInfo method, object[] args, bool withInfo)
    {
        var ps = method.GetParameters();
        if (ps.Length != args.Length + (withInfo ? 1 : 0)) return false;
        if (withInfo && ps[ps.Length - 1].ParameterType != typeof(PhotonMessageInfo)) return false;
        for (int i = 0; i < args.Length; i++)
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
        return true;
    }
}
