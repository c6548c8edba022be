using UnityEngine;
using System.Collections;

/// <summary>
/// A button that can be dragged: while held it follows the pointer, on release dragEndFunc sees
/// where it was dropped, then it returns to originPos.
/// </summary>
public class CommonDraggable : CommonButton {
	[HideInInspector]
	public bool canDraggable = true;
	[HideInInspector]
	public Vector3 originPos;

	public override IEnumerator buttonDragFunc() {
		if(!canDraggable) {
			yield break;
		}
		yield return StartCoroutine(dragStartFunc());

		// Keeps the grab point under the pointer; z stays as it is.
		Vector3 offset = transform.position - Camera.main.ScreenToWorldPoint(pressMousePosition);
		while(Input.GetMouseButton(0)) {
			Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			transform.position = new Vector3(pointer.x + offset.x, pointer.y + offset.y, transform.position.z);
			yield return null;
		}

		yield return StartCoroutine(dragEndFunc());
		transform.position = originPos;
	}

	public virtual IEnumerator dragStartFunc() {
		yield return null;
	}

	public virtual IEnumerator dragEndFunc() {
		yield return null;
	}
}
