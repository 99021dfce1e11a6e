/*
 * A node in a dialog tree, holding a key, child answers and an optional reaction callback. The
 * two-argument constructor builds end nodes with no answers or reaction, and the other builds
 * non-end nodes whose answers can be replaced later. DialogController walks these nodes through
 * IsDialogEnd and PossibleAnswers.
 */
using UnityEngine;

public class DialogNode {
  public delegate void SomeReaction();

  private string dialogKey;
  private DialogNode[] possibleAnswers;
  private SomeReaction standardReaction;
  private bool isDialogEnd;

  public DialogNode(string dialogKey, bool isDialogEnd) {
    this.dialogKey = dialogKey;
    this.isDialogEnd = isDialogEnd;
    possibleAnswers = null;
    standardReaction = null;
  }

  public DialogNode(string dialogKey, DialogNode[] possibleAnswers, SomeReaction standardReaction) {
    this.dialogKey = dialogKey;
    this.isDialogEnd = false;
    this.possibleAnswers = possibleAnswers;
    this.standardReaction = standardReaction;
  }

  public string DialogKey {
    get { return dialogKey; }
  }

  public void DoReaction() {
    DoReaction(standardReaction);
  }

  public void DoReaction(SomeReaction reaction) {
    if (reaction != null) {
      reaction();
    }
  }

  public DialogNode[] PossibleAnswers {
    get { return possibleAnswers; }
    set { possibleAnswers = value; }
  }

  public bool IsDialogEnd {
    get { return isDialogEnd; }
  }
 }
