/*
 * Press, release, fire and cancel callbacks; only the press callback returns a bool.
 */
using UnityEngine;

public interface IButton
{
	bool OnButtonDown();
	void OnButtonUp();
	void OnButtonFire();
	void OnButtonCancel();
}
