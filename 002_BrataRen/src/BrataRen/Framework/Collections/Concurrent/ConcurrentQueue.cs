/*
 * Wraps a Queue<T> so that every read and write takes the same lock, letting several threads
 * enqueue and dequeue one item at a time without tearing the queue's state.
 */
using System;
using System.Collections.Generic;


namespace BrataRen.Framework.Collections.Concurrent
{
  public class ConcurrentQueue<T>
  {

    private Queue<T> queue;

    private readonly object syncLock = new object();

    public ConcurrentQueue()
    {
      queue = new Queue<T>();
    }

    // Queue Size
    public int Count
    {
      get
      {
        lock (syncLock)
        {
          return queue.Count;
        }
      }
    }

    // Access Element
    public T Peek()
    {
      lock (syncLock)
      {
        return queue.Peek();
      }
    }

    // Push Element
    public void Enqueue(T obj)
    {
      lock (syncLock)
      {
        queue.Enqueue(obj);
      }
    }

    // Pop Element
    public T Dequeue()
    {
      // Peek and Dequeue both throw InvalidOperationException on an empty queue, as Queue<T> does.
      lock (syncLock)
      {
        return queue.Dequeue();
      }
    }

    // Batch Clear
    public void Clear()
    {
      lock (syncLock)
      {
        queue.Clear();
      }
    }

    // Cast To Array
    public T[] CopyToArray()
    {
      lock (syncLock)
      {
        // Returns the items oldest first, as a snapshot taken under the lock, so later changes to
        // the queue don't touch it.
        if (queue.Count == 0)
          return new T[0];

        T[] copy = new T[queue.Count];
        queue.CopyTo(copy, 0);
        return copy;
      }
    }

    // Batch push new array into queue
    public static ConcurrentQueue<T> InitFromArray(IEnumerable<T> initValues)
    {
      ConcurrentQueue<T> result = new ConcurrentQueue<T>();

      // A null source gives an empty queue rather than an exception.
      if (initValues == null)
        return result;

      foreach (T value in initValues)
      {
        result.Enqueue(value);
      }

      return result;
    }
  }
}
