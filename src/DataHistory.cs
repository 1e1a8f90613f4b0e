/*
 * Undo/redo-style history: a list of entries plus a cursor index, which is -1 while the list is
 * empty. Backward and Forward only move the cursor, within the first and last entry. AddData first
 * discards every entry after the cursor, then appends and moves the cursor onto the new entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataHistory<T>
{
    private List<T> _history = new List<T>();
    private int _historyIndex = -1;

    public bool HasCurrentData()
    {
        return _historyIndex >= 0;
    }
    
    public List<T> GetRecent(int num)
    {
        List<T> result = new List<T>();

        // Returns the last num entries in order, regardless of the cursor; a num larger than the
        // count returns them all.
        int min = Mathf.Max(0, _history.Count - num);
        int max = _history.Count;

        for (int i = min; i < max; i++)
        {
            result.Add(_history[i]);
        }
        return result;
    }

    public bool CanBack()
    {
        return _historyIndex > 0;
    }

    public void Backward()
    {
        if (CanBack())
        {
            _historyIndex--;
        }
    }

    public bool CanForward()
    {
        return _historyIndex < _history.Count-1;
    }

    public void Forward()
    {
        if (CanForward())
        {
            _historyIndex++;
        }
    }

    /// <summary>
    /// Throws while the history is empty because the index is -1, so check HasCurrentData first.
    /// </summary>
    public T GetCurrentData()
    {
        return _history[_historyIndex];
    }

    public void AddData(T data)
    {
        RemoveFutureHistory();

        _history.Add(data);
        _historyIndex++;
    }

    private void RemoveFutureHistory()
    {
        if (_history.Count != 0 || _historyIndex != _history.Count - 1)
        {
            // Example: with 5 entries and the cursor at 2, the 2 entries after it are removed from
            // the end. With an empty list, the whole block is skipped.
            int toDelete = _history.Count - (_historyIndex + 1);
            for (int i = 0; i < toDelete; i++)
            {
                _history.RemoveAt(_history.Count - 1);
            }
        }
    }
}
