/*
 * A step run by SequenceableLoader, with its prefab and enabled flag.
 */
using UnityEngine;

public interface ISequence
{
	void onStartSquence(SequenceableLoader loader);
	void onEndSquence();
	bool isEnabled();
	void setEnabled(bool flag);
	GameObject getPrefab();
}
