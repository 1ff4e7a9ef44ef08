/*
 * Logic component that can stand in for a Processor: once an actor is assigned, that actor's
 * interactability is reported instead of its own, and the widget, merge, consume and input hooks
 * it implements do nothing.
 */
using System.Collections;
using UnityEngine;

public class ActionLogic : BaseLogic, IWidgetWatcher
{
    public BoxCollider2D collision;

    public string action = string.Empty;
    public Color effectColor = Color.white;
    public float duration = 1f;

    private Processor actor = null;

    public override bool Interactable
    {
        get
        {
            // Uses Unity's object truth test, so a destroyed actor counts as absent and the base
            // flag applies.
            return actor ? actor.Interactable : base.Interactable;
        }
    }

    public void SetCollisionActive(bool isActive)
    {
        collision.enabled = isActive;
    }

    public void AssignActor(Processor _actor)
    {
        actor = _actor;
    }

    public Processor GetActor()
    {
        return actor;
    }

    public override void Init(LogicCell _cell)
    {
        // Clears the actor before registering, so a reused pooled instance doesn't report a
        // previous actor.
        actor = null;
        base.Init(_cell);
    }

    #region IWidgetWatcher implementation
    public void OnWidgetEnter(Widget widget)
    {

    }


    public string GetContentName() { return action; }

    public void ClearWidget(Widget widget)
    {

    }
    #endregion

    #region IMergable implementation
    public bool CanMerge()
    {
        return true;
    }

    public IEnumerator Merge(string rhsWidgetName)
    {
        yield break;
    }
    #endregion
    #region IConsumable

    public void Consume()
    {

    }

    #endregion
    #region IInputable

    public override void updateInput(InputManager.GameInput input)
    {
    }
    #endregion

    public BaseLogic Logic
    {
        get
        {
            return this;
        }
    }
}
