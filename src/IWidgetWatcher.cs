/*
 * Contract for widget receivers: entering, clearing, a merge check, a coroutine-style merge by
 * widget name, consuming, and the Logic behind them.
 */
using System.Collections;
using UnityEngine;

public interface IWidgetWatcher
{
    void OnWidgetEnter(Widget widget);
    string GetContentName();
    void ClearWidget(Widget widget);
    bool CanMerge();
    IEnumerator Merge(string rhsWidgetName);
    void Consume();

    BaseLogic Logic { get; }
}
