/*
 * Wraps a Queue<T> with a capacity limit: once Count exceeds Limit the oldest items are dequeued,
 * so only the most recent entries are kept. The remaining members pass straight through to the
 * inner queue.
 */
using System.Collections.Generic;

namespace System.Collections.Generic
{
	[Serializable]
	public class FixedSizedQueue<T>
	{
        private Queue<T> q;
        private int m_Limit;

		public FixedSizedQueue(int size) 
		{
			Limit = size;
			q = new Queue<T>(Limit);
		}

        public FixedSizedQueue(IEnumerable<T> collection)
        {
            this.q = new Queue<T>(collection);
            // The limit starts at the collection's size, so the first Enqueue drops the oldest
            // item.
            Limit = q.Count;
        }

        public int Limit
        {
            get { return m_Limit; }
            set
            {
                // Shrinking trims from the front; raising the limit keeps the current items.
                if (value < m_Limit)
                {
                    lock (this)
                    {
                        while (q.Count > value)
                            q.Dequeue();
                    }
                }

                m_Limit = value;
            }
        }

		public int Count
		{
            get { return q.Count; }
		}

        public void Enqueue(T obj)
        {
            q.Enqueue(obj);

            lock (this)
            {
                // Adds first, then drops from the front: with Limit 3 holding a, b, c, enqueuing d
                // removes a; with Limit 0 nothing stays.
                while (q.Count > Limit)
                    q.Dequeue();
            }
        }

        public T Dequeue()
        {
            return q.Dequeue();
        }

        public void CopyTo(T[] array, int idx)
        {
            q.CopyTo(array, idx);
        }

        public void Clear()
        {
            q.Clear();
        }

        public bool Contains(T item)
        {
            return q.Contains(item);
        }

        public Queue<T>.Enumerator GetEnumerator()
        {
            return q.GetEnumerator();
        }

        public T Peek()
        {
            return q.Peek();
        }

        public T[] ToArray()
        {
            return q.ToArray();
        }

        public void TrimExcess()
        {
            q.TrimExcess();
        }

        public override bool Equals(object queue)
        {
            FixedSizedQueue<T> other = queue as FixedSizedQueue<T>;
            // Queue<T> uses reference equality, so two wrappers are equal only when they share the
            // same inner queue.
            return other != null && q.Equals(other.q);
        }

        public override int GetHashCode()
        {
            return q.GetHashCode();
        }
	}
}
