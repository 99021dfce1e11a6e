/*
 * Builds a Poseidon conversation as a linked chain of single-entry DialogNode arrays, one node per
 * localization key; any other character gets null.
 */
using UnityEngine;

public class DialogData
{
	public static DialogNode[] LoadDialog(CharactersType character)
	{
		switch (character)
		{
		case CharactersType.Poseidon:
			return LoadPoseidonDialog ();
		}

		return null;
	}

	static readonly string[] POSEIDON_KEYS = 
	{
		"Poseidon.Phrase1",
		"MainHero.Okay",
		"Poseidon.Phrase2",
		"MainHero.Okay",
		"Poseidon.Phrase3",
		"MainHero.Okay",
		"Poseidon.Phrase4",
		"MainHero.Okay",
	};

	static DialogNode[] LoadPoseidonDialog()
	{
		DialogNode[] toReturn = null;
		// The chain is built backwards. The last key becomes the closing node, flagged true. Each
		// earlier key then wraps the array built so far as its next step, so the returned array
		// holds the first key's node.
		DialogNode[] nextNode = new DialogNode[]{ new DialogNode(POSEIDON_KEYS[POSEIDON_KEYS.Length - 1], true) };

		for (int i = POSEIDON_KEYS.Length - 2; i >= 0; i--) 
		{
			toReturn = new DialogNode[]{ new DialogNode(POSEIDON_KEYS[i], nextNode, (DialogNode.SomeReaction)null) };
			nextNode = toReturn;
		}

		return toReturn;
	}
}
