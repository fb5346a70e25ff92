/*
 * Runs a list of steps one after another. SequenceableLoader walks the pushed ISequence items;
 * each started SequenceBase keeps the loader, loads its prefab if it names one, and is handed to a
 * SequenceCtrlBase on that prefab, which calls back through the loader to advance or stop.
 * Advancing ends the current step, destroying its prefab, before the next starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public abstract class SequenceCtrlBase : MonoBehaviour
{
    /// <summary>
    /// Called by the loader right after the step starts, so the prefab's controller can reach the
    /// step and its loader.
    /// </summary>
    public abstract void setSequence(ISequence sequence);
    
}

public abstract class SequenceBase : ISequence
{
    protected SequenceableLoader loader;
    protected GameObject prefab;
    

    /// <summary>
    /// Storing the loader first is what lets moveNextSequence and stopAllSequence work; a null or
    /// empty prefab name leaves prefab unset.
    /// </summary>
    public void onStartSquence(SequenceableLoader loader)
    {
        this.loader = loader;
        string pName = getPrefabName();
        if (!string.IsNullOrEmpty(pName))
        { 
            prefab = raldano.Util.loadPrefabToUIRoot(pName, Vector2.zero, true);
        }
    }

    public virtual void onEndSquence()
    {
        if (prefab)
        {
            GameObject.Destroy(prefab);
            prefab = null;
        }
    }

    public void moveNextSequence()
    {
        loader.moveNext();
    }



    public abstract void setEnabled(bool flag);

    public virtual bool isEnabled()
    {
        return true;
    }


    public virtual string getPrefabName()
    {
        return null;
    }

    public GameObject getPrefab()
    {
        return prefab;
    }

    public SequenceableLoader getLoader()
    {
        return loader;
    }

    public void stopAllSequence()
    {
        loader.stopSequence();
    }
}

/**
 * 
 * 이 class 사용법
 * 
 * 1. SequenceBase를 상속 받아 구현.
 * 
 * 2. 각 Sequence의 prefab에 SequenceCtrlBase를 상속받아 구현한 class를 붙임.
 *   - SequenceCtrlBase에서 SequenceBase.loader 를 사용하여 이전/이후 sequence 사용가능하며,
 *   - Awake에서 Inspector에서 찾기 힘든 gameObject들을 찾아 resrouce를 가지고 있어,
 *   참조가 필요할 때 마다 hierarchy에서 찾을 필요 없이 해당 Sequence 갖고 있는 resource를 사용하여 구현가능
 *   
 * 3. 아래와 같이 사용
 * SequenceableLoader sl = new SequenceableLoader();
 * sl.push(new Sequence1());
 * sl.push(new Sequence2());
 * sl.onFinished = () => {
 *  Debug.Log("finished")
 * }
 * sl.startSequence();
 * 
 * 
 */
public class SequenceableLoader
{
    private List<ISequence> seq_list = new List<ISequence>();
    /// <summary>
    /// Kept across moveNext calls, so the list must not change between startSequence and the end of
    /// the run, or MoveNext throws InvalidOperationException.
    /// </summary>
    private List<ISequence>.Enumerator i_seq;

    public System.Action onFinished;
    public System.Action onCancled;
    public System.Action<int> onEnterSequence;
    private ISequence last_seq;


    /// <summary>
    /// One-based number of the step most recently reached, disabled steps included.
    /// </summary>
    private int seq_number;

    public SequenceableLoader()
    {

    }

    public void clear()
    {
        seq_list.Clear();
        last_seq = null;
        seq_number = 0;
    }

    public void push(ISequence seq)
    {
        seq_list.Add(seq);
    }

    /// <summary>
    /// 0: 전체, 1~ : 해당 번호부터
    /// </summary>
    /// <param name="seq_num"></param>
    public void setDisableBefore(int seq_num)
    {
        // Only steps numbered below seq_num are disabled: with 3 the first two, with 0 or 1 none.
        int i = 1;
        foreach (var seq in seq_list)
        {
            if (i++ < seq_num)
            {
                seq.setEnabled(false);
            }
        }

    }


    public void startSequence()
    {
        seq_number = 0;
        i_seq = seq_list.GetEnumerator();
        last_seq = null;
        moveNext();
    }

    public ISequence moveNext()
    {
        releaseLastSequence();

        while (i_seq.MoveNext())
        { 
			// Counting and onEnterSequence come before the enabled check, so skipped steps are
			// announced too.
			seq_number++;
            if (onEnterSequence != null)
            {
                onEnterSequence(seq_number);
            }

            if (!i_seq.Current.isEnabled())
                continue;

            i_seq.Current.onStartSquence(this);

            GameObject seqObj = i_seq.Current.getPrefab();
            if (Defines.Build.DEBUG_MODE)
                Debug.Log("prefab: " + seqObj);
		
            if (seqObj) {
                SequenceCtrlBase ctrl = i_seq.Current.getPrefab().GetComponent<SequenceCtrlBase>();
                if (ctrl != null)
                {
                    ctrl.setSequence(i_seq.Current);
                }
            }

            // Remembered so the next moveNext or stopSequence ends it.
            return last_seq = i_seq.Current;

        }



        // Reached when no enabled step remains, including for an empty list.
        last_seq = null;
        if (onFinished != null)
            onFinished();
        return null;
    }

    private void releaseLastSequence()
    {
        if (last_seq != null)
        {
            last_seq.onEndSquence();
        }
        last_seq = null;
    }


    public void stopSequence()
    {
        // Ends the current step, empties the list and resets the counter, then reports
        // cancellation; onFinished is not called.
        releaseLastSequence();
        clear();
        if (onCancled != null)
            onCancled();
    }

}
