/*
 * Writes an integer into this object's TextMesh, found anew on every call.
 */
using UnityEngine;

public class TextComponent : MonoBehaviour {
	
	public void setValue(int value){
		TextMesh textMesh = GetComponent<TextMesh>();
		textMesh.text = value.ToString();
	}
}
