/*
 * Holds one character's dialog trees, loaded from DialogData by character type in Start, and steps
 * through one of them with another DialogController. The controller that receives
 * StartConversation picks a start node, then repeatedly runs the initiator's
 * SendResponseToInitiator. That coroutine shows the node, waits until the initiator's
 * pickedConversation leaves NO_CONVERSATION, and hands the chosen answer back through
 * ReceiveResponse. The receiving controller polls its responce field once per frame, moves to that
 * node and clears the field, until it reaches a node marked as a dialog end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogController : MonoBehaviour {
  /// <summary>
  /// Sentinel for pickedConversation meaning that no answer has been picked yet.
  /// </summary>
  public const int NO_CONVERSATION = -1;

  [SerializeField]
  private bool isAi;
  [SerializeField]
  private CharactersType charType;

  private DialogNode[] possibleDialogStarts;
  /// <summary>
  /// Answer node handed back by the initiator; null means it is still waiting.
  /// </summary>
  private DialogNode responce;
  private int pickedConversation;

  // Use this for initialization
  void Start () {
    responce = null;
    pickedConversation = NO_CONVERSATION;

    LoadConversationsTree();
  }
	
  // Update is called once per frame
  void Update () {
    
  }

  public void StartConversation(DialogController initiator, int conversationId) {
    StartCoroutine(StartConversationCoroutine(initiator, conversationId));
  }

  public DialogNode[] GetConversationStarts() {
    // A missing array and an empty one both return null, so callers handle only one case.
    if (possibleDialogStarts == null || possibleDialogStarts.Length == 0) {
      return null;
    }

    return possibleDialogStarts;
  }

  public DialogNode GetConversationStartByKey(string key) {
    if (possibleDialogStarts == null || possibleDialogStarts.Length == 0) {
      return null;
    }

    foreach (DialogNode node in possibleDialogStarts) {
      // Keys are compared by exact string equality, and the first match is returned.
      if (node.DialogKey.Equals(key)) {
        return node;
      }
    }

    return null;
  }

  private IEnumerator StartConversationCoroutine(DialogController initiator, int conversationId) {
    if (possibleDialogStarts == null || possibleDialogStarts.Length == 0) {
      yield break;
    }

    // An id past the end falls back to the first start; for example, with 3 starts an id of 5
    // becomes 0.
    if (conversationId >= possibleDialogStarts.Length) {
      conversationId = 0;
    }

    DialogNode entryPoint = possibleDialogStarts[conversationId];

    // If the start node is already an end node, the conversation finishes without sending
    // anything.
    while (!entryPoint.IsDialogEnd) {
      // This coroutine is started on this controller but runs the initiator's method, so it waits
      // on the initiator's pickedConversation and returns the answer to this controller.
      StartCoroutine(initiator.SendResponseToInitiator(this, entryPoint));
      yield return WaitForInitiatorResponse();
      entryPoint = responce;
      // Clearing the field makes the next WaitForInitiatorResponse block until a new answer
      // arrives.
      responce = null;
    }

    yield break;
  }

  private IEnumerator WaitForInitiatorResponse() {
    while(responce == null) {
      yield return GlobalActions._waitForEndOfFrame;
    }
  }

  private IEnumerator WaitWhilePickingConversation() {
    while (pickedConversation == NO_CONVERSATION) {
      yield return GlobalActions._waitForEndOfFrame;
    }
  }

  private void ReceiveResponse(DialogNode responce) {
    this.responce = responce;
  }

  private IEnumerator SendResponseToInitiator(DialogController sender, DialogNode responce) {
    ShowUI(responce);
    yield return WaitWhilePickingConversation();
    // pickedConversation indexes the shown node's answers; resetting it afterwards makes the next
    // exchange wait for a fresh pick.
    sender.ReceiveResponse(responce.PossibleAnswers[pickedConversation]);
    pickedConversation = NO_CONVERSATION;
    yield break;
  }

  private void ShowUI(DialogNode entryPoint) {

  }


  private void LoadConversationsTree() {
    possibleDialogStarts = DialogData.LoadDialog(charType);
  }
}
