/*
 * Wraps a ConcurrentQueue in a bounded first-in, first-out buffer. Add refuses new items once the
 * count reaches the cap by throwing QueueOverFlowException. Take and TakeAll remove items from the
 * front, and Peek and PeekAll read them without removing anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 队列溢出异常
    /// </summary>
    public class QueueOverFlowException : Exception
    {
        public override string Message
        {
            get
            {
                return "队列超出最大限制！";
            }
        }


    }

    /// <summary>
    /// 缓存数据类
    /// </summary>
    public class CacheList<T>
    {
        /// <summary>
        /// This is the cap checked by Add; the constructor always overwrites the default.
        /// </summary>
        protected int MaxSize = 10000;
        protected ConcurrentQueue<T> _Queue = new ConcurrentQueue<T>();
        public CacheList(int maxSize = 10000)
        {
            MaxSize = maxSize;
        }

        public void Add(T item)
        {

            // With maxSize 3 and three items queued, the fourth Add throws and its item is not
            // stored. A cap of zero or less makes every Add throw.
            if (_Queue.Count >= MaxSize)
            {
                throw new QueueOverFlowException();
            }
            _Queue.Enqueue(item);
        }

        public int Count
        {
            get
            {
                return _Queue.Count;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _Queue.IsEmpty;
            }
        }
        public bool TryDequeue(out T t)
        {
            return this._Queue.TryDequeue(out t);
        }

        /// <summary>
        /// Stops early when the queue runs dry, so the list can be shorter than count. A count of
        /// zero or less returns an empty list.
        /// </summary>
        public List<T> Take(int count)
        {
            var list = new List<T>();

            for (int i = 0; i < count; i++)
            {
                T t;

                if (!this._Queue.TryDequeue(out t)) break;
                list.Add(t);
            }
            return list;

        }

        public List<T> Peek(int count)
        {
            var list = new List<T>();
            // Reads through the queue's enumerator, which sees a moment-in-time snapshot, so
            // nothing is removed and items stay in queue order.
            var en = _Queue.GetEnumerator();
            for (int i = 0; i < count; i++)
            {

                if (en.MoveNext())
                {
                    list.Add(en.Current);
                }
                else
                {
                    break;
                }

            }
            return list;

        }
        public List<T> PeekAll()
        {
            if (!_Queue.IsEmpty)
            {
                // The array is sized by the current count and filled in queue order.
                T[] arrT = new T[_Queue.Count];
                this._Queue.CopyTo(arrT, 0);
                return arrT.ToList();
            }
            else
            {
                return new List<T>();
            }
        }

        public List<T> TakeAll()
        {
            // Takes as many items as were counted when the call started, so items added while it
            // runs can stay queued.
            return Take(_Queue.Count);
        }

    }
}
