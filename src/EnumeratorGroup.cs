/*
 * Holds a factory for an IEnumerator plus a list of Action callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnumeratorGroup
{
    public Func<IEnumerator> enumerator;
    public List<Action> callback = new List<Action>();
}
