/*
 * Receives a tap as a TouchEvent and reports a bool result.
 */
using UnityEngine;

public interface ITappable
{
	bool OnTapped (TouchEvent evt);
}
