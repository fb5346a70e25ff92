/*
 * Holds one training step of a sequence: the prefab to show, the BundleParams its controller reads
 * through getBundle, and an enabled flag. When the sequence ends, the base handling runs first and
 * then the optional onFinished callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Security.Cryptography;

public class TrainingSequence : SequenceBase
{
	protected BundleParams bundle;

	protected string prefabName;

    protected bool seq_enabled = true;

    public Action onFinished;

    public TrainingSequence (string prefabName, BundleParams bundleParams = null)
	{
		// Stays null when no parameters are passed, and getBundle then returns null.
		bundle = bundleParams;
		this.prefabName = prefabName;
	}

	public BundleParams getBundle()
	{
		return bundle;
	}

    public override void setEnabled(bool flag)
    {
        seq_enabled = flag;
    }

    public override bool isEnabled()
    {
        return seq_enabled;
    }

    public void setBundleParams(BundleParams bundleParams)
	{
		this.bundle = bundleParams;
	}

	public override string getPrefabName ()
	{
		if (Defines.Build.DEBUG_MODE) 
		{
			Debug.Log ("getPrefabName() => " + prefabName);
		}
		return prefabName;
	}

    public override void onEndSquence()
    {
        base.onEndSquence();

        if (onFinished != null)
        {
            onFinished();
        }
    }
}
