using UnityEngine;

public class ButtonComponent : MonoBehaviour {
	
	private bool clickable = true;
	
	public void setClickable(bool c){
		clickable = c;
	}
	
	//true in the frame the mouse button is released over the button
	public bool isPressed(){
		if(!clickable || !gameObject.activeInHierarchy || !collider2D){
			return false;
		}
		Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		return Input.GetMouseButtonUp(0) && collider2D.OverlapPoint(mousePos);
	}
}
