/*
 * Holds a registry of callbacks keyed by method name, with one dictionary per delegate shape, so
 * scripts can call each other by string. Each AttachMethod overload files a handler under its
 * method name in the dictionary for its delegate type. The InvokeMethod overload chosen by the
 * caller's argument types looks the key up in the matching dictionary. A key attached under one
 * shape cannot be reached through another. A missing key only logs, except in InvokeMethodResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SingletonManager : MonoBehaviourSingleton<SingletonManager>
{
    /// <summary>
    /// callBack is the parameterless shape reached by InvokeMethod(key), as with the CloseAPA and
    /// OpenAPA calls in ResetGame.
    /// </summary>
    public delegate void callBack();
    public delegate void callBack_one<T>(T t);
    /// <summary>
    /// This has the same shape as callBack_one, but it is a distinct type, so float handlers go
    /// through their own overload and dictionary.
    /// </summary>
    public delegate void callBack_onefloat<T>(T t);
    public delegate void callBack_two<T, D>(T t, D d);
    public delegate T callback_T<T>(T t);
    public delegate TResult Func<in T, out TResult>();

    /// <summary>
    /// Each dictionary maps a method name to one handler. A name is unique within one dictionary,
    /// but the same name may appear in several.
    /// </summary>
    private Dictionary<string, callBack> AllcallBackfunction = new Dictionary<string, callBack>();
    private Dictionary<string, callBack_one<object>> AllcallBackfunction_object = new Dictionary<string, callBack_one<object>>();
    private Dictionary<string, callBack_one<int>> AllcallBackfunction_int = new Dictionary<string, callBack_one<int>>();
    private Dictionary<string, callBack_onefloat<float>> AllcallBackfunction_float = new Dictionary<string, callBack_onefloat<float>>();
    private Dictionary<string, callBack_one<Vector3>> AllcallBackfunction_Vector = new Dictionary<string, callBack_one<Vector3>>();
    private Dictionary<string, callBack_one<double>> AllcallBackfunction_double = new Dictionary<string, callBack_one<double>>();
    private Dictionary<string, callBack_one<string>> AllcallBackfunction_string = new Dictionary<string, callBack_one<string>>();
    private Dictionary<string, callBack_one<byte[]>> AllcallBackfunction_bytes = new Dictionary<string, callBack_one<byte[]>>();
    private Dictionary<string, callBack_one<Action>> ALLcallBackfunction_Action = new Dictionary<string, callBack_one<Action>>();
    private Dictionary<string, callBack_two<object, object>> AllcallBackfunction_three = new Dictionary<string, callBack_two<object, object>>();
    private Dictionary<string, callBack_two<byte[], Action<bool>>> AllcallBackfunction_byte_Action = new Dictionary<string, callBack_two<byte[], Action<bool>>>();
    private Dictionary<string, callBack_two<string, Action<bool>>> AllcallBackfunction_text_Action = new Dictionary<string, callBack_two<string, Action<bool>>>();
    private Dictionary<string, callBack_two<string, byte[]>> AllcallBackfunction_string_bytes = new Dictionary<string, callBack_two<string, byte[]>>();
    private Dictionary<string, callBack_two<float, Action<bool>>> AllcallBackfunction_float_action = new Dictionary<string, callBack_two<float, Action<bool>>>();
    private Dictionary<string, callBack_two<string, string>> AllcallBackfunction_string_string = new Dictionary<string, callBack_two<string, string>>();
    private Dictionary<string, callBack_two<int, Action>> AllcallBackfunction_int_Action = new Dictionary<string, callBack_two<int, Action>>();
    private Dictionary<string, callback_T<int>> AllcallBackfunction_callback_T = new Dictionary<string, callback_T<int>>();
    private Dictionary<string, System.Func<int, int>> AllcallBackfunction_callback_int = new Dictionary<string, System.Func<int, int>>();
    /// <summary>
    /// The key is only the method's name, not its class, so two classes attaching methods with the
    /// same name collide and the second is refused. The check reads this object's dictionary while
    /// Add goes through Instance; the two agree when the call is made through Instance.
    /// </summary>
    public void AttachMethod(callBack handler)
    {
        if (!AllcallBackfunction.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction.Add(handler.Method.Name, handler);
        }
        else
        {
            // A duplicate name keeps the first handler, and the new one is dropped after this log.
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    /// <summary>
    /// These handlers take an Action and are reached by InvokeMethod(key, Action).
    /// </summary>
    public void AttachMethod(callBack_one<Action> handler)
    {
        if (!ALLcallBackfunction_Action.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.ALLcallBackfunction_Action.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + "方法存在，重命名");
        }
    }
    /// <summary>
    /// These handlers take an object and are reached only when the caller's argument matches no
    /// narrower overload.
    /// </summary>
    public void AttachMethod(callBack_one<object> handler)
    {
        if (!AllcallBackfunction_object.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_object.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    /// <summary>
    /// An int argument at the call site selects this dictionary, not the object or float one.
    /// </summary>
    public void AttachMethod(callBack_one<int> handler)
    {
        if (!AllcallBackfunction_int.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_int.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    /// <summary>
    /// A method taking one float converts to callBack_onefloat&lt;float&gt; and is stored apart
    /// from the int and object handlers.
    /// </summary>
    public void AttachMethod(callBack_onefloat<float> handler)
    {
        if (!AllcallBackfunction_float.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_float.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    /// <summary>
    /// A string argument binds to the string overload, so string handlers belong here rather than
    /// in the object dictionary.
    /// </summary>
    public void AttachMethod(callBack_one<string> handler)
    {
        if (!AllcallBackfunction_string.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    /// <summary>
    /// These handlers take a byte array and are matched by InvokeMethod(key, byte[]).
    /// </summary>
    public void AttachMethod(callBack_one<byte[]> handler)
    {
        if (!AllcallBackfunction_bytes.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_bytes.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    /// <summary>
    /// Vector3 handlers are reached only through the Vector3 overload, because a Vector3 argument
    /// matches no other one-value overload.
    /// </summary>
    public void AttachMethod(callBack_one<Vector3> handler)
    {
        if (!AllcallBackfunction_Vector.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_Vector.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }

    /// <summary>
    /// These handlers take a string followed by bytes and are matched by InvokeMethod(key, topic,
    /// parameter).
    /// </summary>
    public void AttachMethod(callBack_two<string, byte[]> handler)
    {
        if (!AllcallBackfunction_string_bytes.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string_bytes.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }

    /// <summary>
    /// These handlers take an int and an Action and are matched by InvokeMethod(key, int, Action).
    /// </summary>
    public void AttachMethod(callBack_two<int, Action> handler)
    {
        if (!AllcallBackfunction_int_Action.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_int_Action.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }


    /// <summary>
    /// These handlers take bytes plus a bool callback and are reached by InvokeMethod(key, byte[],
    /// Action&lt;bool&gt;).
    /// </summary>
    public void AttachMethod(callBack_two<byte[], Action<bool>> handler)
    {
        if (!AllcallBackfunction_byte_Action.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_byte_Action.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }

    /// <summary>
    /// These handlers take text plus a bool callback and are reached by InvokeMethod(key, string,
    /// Action&lt;bool&gt;).
    /// </summary>
    public void AttachMethod(callBack_two<string, Action<bool>> handler)
    {
        if (!AllcallBackfunction_text_Action.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_text_Action.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }

    /// <summary>
    /// These handlers take a float plus a bool callback and are reached by InvokeMethod(key, float,
    /// Action&lt;bool&gt;).
    /// </summary>
    public void AttachMethod(callBack_two<float, Action<bool>> handler)
    {
        if (!AllcallBackfunction_float_action.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_float_action.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }

    /// <summary>
    /// These handlers take two strings and are reached by InvokeMethod(key, string, string).
    /// </summary>
    public void AttachMethod(callBack_two<string, string> handler)
    {
        if (!AllcallBackfunction_string_string.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string_string.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }

    /// <summary>
    /// These int-to-int handlers are stored apart from those added through AttachMethodResult, even
    /// though both take and return an int.
    /// </summary>
    public void AttachMethod(callback_T<int> handler)
    {
        if (!AllcallBackfunction_callback_T.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_callback_T.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    //void
    public void InvokeMethod(string key)
    {
        // Runs the parameterless handler attached under key. An unknown or misspelled key only
        // logs and does not throw.
        if (AllcallBackfunction.ContainsKey(key))
        {
            AllcallBackfunction[key]();
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// The Action is handed to the handler as is; whether and when it runs is up to the handler.
    /// </summary>
    public void InvokeMethod(string key, Action parameter)
    {
        if (ALLcallBackfunction_Action.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.ALLcallBackfunction_Action[key](parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// Any argument without a narrower overload lands here, for example a double or a class
    /// instance. Its handler must therefore be attached as callBack_one&lt;object&gt;.
    /// </summary>
    public void InvokeMethod(string key, object parameter)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_object.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_object[key](parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// Only handlers attached as callBack_one&lt;Vector3&gt; can be found here.
    /// </summary>
    public void InvokeMethod(string key, Vector3 parameter)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_Vector.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_Vector[key](parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// A float argument such as 1.5f picks this overload, while an int picks the int one, so the
    /// same method name can exist in both dictionaries.
    /// </summary>
    public void InvokeMethod(string key, float parameter)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_float.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_float[key](parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// An int literal binds here before float or object, so the int handler must be attached as
    /// callBack_one&lt;int&gt;.
    /// </summary>
    public void InvokeMethod(string key, int parameter)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_int.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_int[key](parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// Both the value and the bool callback go to the handler, which decides whether to call it.
    /// </summary>
    public void InvokeMethod(string key, float parameter, Action<bool> action)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_float_action.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_float_action[key](parameter, action);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// The int and the Action go to the handler in that order.
    /// </summary>
    public void InvokeMethod(string key, int parameter, Action action)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_int_Action.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_int_Action[key](parameter, action);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// Both strings are passed in the given order to the handler attached as
    /// callBack_two&lt;string, string&gt;.
    /// </summary>
    public void InvokeMethod(string key, string parameter_0, string parameter_1)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string_string.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string_string[key](parameter_0, parameter_1);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// A string argument binds here rather than to the object overload.
    /// </summary>
    public void InvokeMethod(string key, string parameter)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string[key](parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// The array is passed on directly to the handler.
    /// </summary>
    public void InvokeMethod(string key, byte[] parameter)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_bytes.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_bytes[key](parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// The handler receives the middle string first and then the bytes.
    /// </summary>
    public void InvokeMethod(string key, string topic, byte[] parameter)
    {
        if (MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string_bytes.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_string_bytes[key](topic, parameter);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// The bytes and the bool callback are passed on together.
    /// </summary>
    public void InvokeMethod(string key, byte[] parameter, Action<bool> action)
    {
        if (AllcallBackfunction_byte_Action.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_byte_Action[key](parameter, action);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// With a string and an Action&lt;bool&gt;, this overload is chosen rather than the two-string
    /// one.
    /// </summary>
    public void InvokeMethod(string key, string parameter, Action<bool> action)
    {
        if (AllcallBackfunction_text_Action.ContainsKey(key))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_text_Action[key](parameter, action);
        }
        else
        {
            Debug.Log(key + " 方法不存在，重新注册");
        }
    }
    /// <summary>
    /// Stores int-to-int functions under their method name for InvokeMethodResult.
    /// </summary>
    public void AttachMethodResult(System.Func<int,int> handler)
    {
        if (!AllcallBackfunction_callback_int.ContainsKey(handler.Method.Name))
        {
            MonoBehaviourSingleton<SingletonManager>.Instance.AllcallBackfunction_callback_int.Add(handler.Method.Name, handler);
        }
        else
        {
            Debug.Log(handler.Method.Name + " 方法存在，重命名");
        }
    }
    /// <summary>
    /// Unlike InvokeMethod, a missing key is not checked here: the dictionary indexer throws
    /// KeyNotFoundException to the caller.
    /// </summary>
    public int InvokeMethodResult(string key,int parameter)
    {
        return AllcallBackfunction_callback_int[key](parameter);
    }
}
