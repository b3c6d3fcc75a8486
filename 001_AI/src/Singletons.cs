/*
 * A registry plus a generic base for persistent manager singletons. The first Singleton<T> to wake
 * stores itself in me, joins Singletons.singletons and marks its root DontDestroyOnLoad. Both
 * static helpers walk the registry and stop coroutines, always sparing the SaveLoadManager's
 * coroutines.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Singletons 
{
    public static List<IManager> singletons = new List<IManager>();

    public static void CleanAllSingletons()
    {
        foreach (IManager m in singletons)
        {
            m.SingletonClean();
            //Dont stop coruns of Save Load Manager , need for saving statistic after game exit. 
            if ((MonoBehaviour)m == Singleton<SaveLoadManager>.Me)
            {
                continue;
            }
            ((MonoBehaviour)m).StopAllCoroutines();
        }
    }

    public static void StopAllSingletonsCoroutines()
    {
        foreach (IManager m in singletons)
        {
            //Dont stop coruns of Save Load Manager , need for saving statistic after game exit. 
            if ((MonoBehaviour)m == Singleton<SaveLoadManager>.Me)
            {
                continue;
            }
            ((MonoBehaviour)m).StopAllCoroutines();
        }
    }

}

public abstract class Singleton<T> : MonoBehaviour where T : Component, IManager
{
    protected static T me;

    public static T Me
    {
        get
        {
            return me;
        }
    }

    public void Awake()
    {
        // A later instance of the same T runs its own ReInit, not the stored instance's. It then
        // immediately destroys its whole GameObject, including any other components on it.
        if (me != null)
        {
            
            ReInit();
            DestroyImmediate(gameObject);           
            return;
        }

        me = GetComponent<T>();
        Singletons.singletons.Add(me);
        
        // Gets root gameObject
        Transform parent = transform;
        // Walks up to the topmost transform, since DontDestroyOnLoad applies to root objects.
        for( ;parent.parent != null; parent = parent.parent){}

        DontDestroyOnLoad(parent.gameObject);

        Init();
    }

    public virtual void Init()
    {

    }

    public virtual void ReInit()
    {
        
    }

}
