// Stand-in for NGUI's EventDelegate: a callback, or a target and a method name called by reflection with
// its parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs either a plain callback or a method found by name on a target through reflection, with the
/// stored parameter values as its arguments; equality, and so Add's duplicate check, compares the
/// callbacks, or else the target reference and method name.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public object value;

        public Parameter()
        {
        }

        public Parameter(object value)
        {
            this.value = value;
        }
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters = new Parameter[0];
    [NonSerialized]
    Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
        MethodInfo method = Method;
        if (method != null)
        {
            parameters = new Parameter[method.GetParameters().Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = new Parameter();
            }
        }
    }

    EventDelegate()
    {
    }

    MethodInfo Method
    {
        get
        {
            if ((object)target == null || methodName == null) return null;
            return target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }

    public void Execute()
    {
        if (callback != null)
        {
            callback();
            return;
        }
        MethodInfo method = Method;
        if (method == null || target == null) return;
        object[] arguments = new object[parameters.Length];
        for (int i = 0; i < arguments.Length; i++)
        {
            arguments[i] = parameters[i] == null ? null : parameters[i].value;
        }
        method.Invoke(target, arguments);
    }

    public override bool Equals(object other)
    {
        EventDelegate del = other as EventDelegate;
        if (del == null) return false;
        if (callback != null) return callback.Equals(del.callback);
        return callback == del.callback && ReferenceEquals(target, del.target) && methodName == del.methodName;
    }

    public override int GetHashCode()
    {
        return methodName == null ? 0 : methodName.GetHashCode();
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
        {
            del.Execute();
        }
    }

    /// <summary>Adds the delegate unless an equal one is already in the list.</summary>
    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (!list.Contains(del)) list.Add(del);
    }
}
