using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Eg. SequencialCoroutine.Instance().AppendEnumerator(_A).AppendEnumerator(_B).AppendCallback(_CallbackWhenAB_Done);
/// </summary>
public class SequencialCoroutine : MonoBehaviour
{ 
  /// <summary>
  /// Non-null while DoAction runs; every Append and Insert method checks it so only one runner
  /// drains the queue at a time.
  /// </summary>
  Coroutine coroutine;
  static SequencialCoroutine instance;
  List<EnumeratorGroup> sequence = new List<EnumeratorGroup>();

  /// <summary>
  /// Created lazily on a new GameObject; that object is not marked to survive scene loads, so a
  /// scene change drops the queue.
  /// </summary>
  public static SequencialCoroutine Instance() {
    if(instance == null) {
      GameObject gameObject = new GameObject("SequencialCoroutine");
      instance = gameObject.AddComponent<SequencialCoroutine>();
    }

    return instance;
  }

  /// <summary>
  /// Append the enumerator.
  /// </summary>
  /// <param name="enumerator">Enumerator.</param>
  public void AppendEnumerator(Func<IEnumerator> enumerator) {
    EnumeratorGroup group =  new EnumeratorGroup();
    group.enumerator = enumerator;
    sequence.Add(group);

    if(this.coroutine == null) {
      this.coroutine = this.StartCoroutine(this.DoAction());
    }
  } 

  /// <summary>
  /// Appends the callback for present EnumeratorGroup.
  /// </summary>
  /// <param name="callback">Callback.</param>
  public void AppendCallback(Action callback) {
    // With an empty queue an empty group is created, so the callback still fires once the runner
    // reaches it.
    if(this.sequence.Count == 0) {
      this.sequence.Add(new EnumeratorGroup());
    }
    // Callbacks attach to the last queued group and fire after that group's enumerator finishes.
    EnumeratorGroup group = this.sequence[this.sequence.Count - 1];
    group.callback.Add(callback);

    if(this.coroutine == null) {
      this.coroutine = this.StartCoroutine(this.DoAction());
    }
  }

  public void InsertNextEnumerator(Func<IEnumerator> enumerator) {
    // Index 1 puts the new group right after the one currently running at index 0, ahead of
    // anything else waiting.
    int insertIndex = this.sequence.Count > 0 ? 1 : 0;
    EnumeratorGroup group =  new EnumeratorGroup();
    group.enumerator = enumerator;
    sequence.Insert(insertIndex, group);

    if(this.coroutine == null) {
      this.coroutine = this.StartCoroutine(this.DoAction());
    }
  }

  /// <summary>
  /// Skip actions, do the immediate callback.
  /// </summary>
  public void Skip() {
    if(this.coroutine != null) {
      this.StopAllCoroutines();

      // The head group is the one being run; its callbacks still fire on skip, then the runner
      // restarts on the remaining groups; with none left it is cleared, so the next Append starts one.
      EnumeratorGroup currentGroup = this.sequence[0];
      foreach (Action callback in currentGroup.callback) {
        callback.Invoke();
      }

      this.sequence.Remove(currentGroup);

      this.coroutine = this.sequence.Count > 0 ? this.StartCoroutine(this.DoAction()) : null;
    }
  }

  /// <summary>
  /// Cancel the coroutine and release, ooentially for error.
  /// </summary>
  public void Cancel() {
    if(this.coroutine != null) {
      this.StopAllCoroutines();
      this.sequence.Clear();
      this.coroutine = null;
    }
  }

  private IEnumerator DoAction() {
    while (this.sequence.Count > 0) {
      EnumeratorGroup currentGroup = this.sequence[0];
      Func<IEnumerator> enumerator = currentGroup.enumerator;
      if(enumerator != null) {
        yield return this.StartCoroutine(enumerator.Invoke());
      }

      foreach (Action callback in currentGroup.callback) {
        callback.Invoke();
      }

      // One frame of wait before removal, so groups added by a callback are appended behind the
      // current one, not run in the same frame.
      yield return null;

      // Removed only after finishing, so index 0 is always the running group that Skip and
      // InsertNextEnumerator rely on.
      this.sequence.Remove(currentGroup);
    }

    this.coroutine = null;
    yield break;
  } 
}
