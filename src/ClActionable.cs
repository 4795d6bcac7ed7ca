/*
 * Base for anything with a context menu: Initialize builds a fresh action list and lets the
 * subclass fill it through RefreshActions.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ClActionable : MonoBehaviour
{
    public List<Action> actions;

    public virtual void Initialize()
    {
        actions = new List<Action>();
        RefreshActions();
    }

    public abstract void RefreshActions();

    protected bool TrueTest()
    {
        return true;
    }
}
