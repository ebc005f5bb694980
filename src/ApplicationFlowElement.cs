/*
 * Describes a single step in the app's flow: a target kind (scene, popup or game object), its
 * name, and an optional function name.
 */
using UnityEngine;
using SingletonPattern;


public class ApplicationFlowElement
{
    public enum TYPE
    {
        SCENE = 0,
        POPUP,
        GAMEOBJ,
    };

    public TYPE type;

    public string name;

    public string function;

    public ApplicationFlowElement()
    {
        
    }

    public ApplicationFlowElement(TYPE _type, string _name, string _func =null)
    {
        type = _type;
        name = _name;
        function = _func;
    }
};
