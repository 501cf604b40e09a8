/*
 * Returns a Transform for an int type code and takes instances back.
 */
using UnityEngine;

public interface IFactory
{
	Transform Spwan(int type);
	void DeSpwan(Transform instance);
}
