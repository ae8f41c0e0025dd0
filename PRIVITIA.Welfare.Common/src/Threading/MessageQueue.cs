/*
 * Bounded FIFO queue shared between threads: producers enqueue under a lock on the inner queue and
 * release the semaphore once per item, and consumers wait on that semaphore before they dequeue,
 * so the semaphore count tracks the items that can be taken. An optional associated wait handle
 * lets waiting consumers return early when it is signalled. GetMessage returns default(T) when
 * nothing was taken.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Threading
{
    /// <summary>
    /// 消息队列类
    /// </summary>
    public class MessageQueue<T>
    {
        private Queue<T> m_queue;
        private Semaphore m_incoming;
        private WaitHandle m_associate;
        private int m_maxCount;

        /// <summary>
        /// 消息队列构造函数
        /// </summary>
        public MessageQueue(int maxCount)
        {
            m_maxCount = maxCount;
            m_queue = new Queue<T>();
            // The semaphore starts at zero with a ceiling of maxCount, and each Release pairs with
            // one Enqueue made while the queue held fewer than maxCount items.
            m_incoming = new Semaphore(0, maxCount);
        }

        /// <summary>
        /// 消息队列构造函数
        /// </summary>
        /// <param name="associate">关联句柄,当该句柄被激活时,消息队列认作已失效</param>
        public MessageQueue(int maxCount,WaitHandle associate):this(maxCount)
        {
            m_associate = associate;
        }

        /// <summary>
        ///  发布消息
        /// </summary>
        public void PostMessage(T t)
        {
            while (true)
            {
                lock (m_queue)
                {
                    if (m_queue.Count < m_maxCount)
                    {
                        m_queue.Enqueue(t);
                        m_incoming.Release();
                        break;
                    }
                }
                // When the queue is full, the producer retries every 250 ms outside the lock so
                // consumers can dequeue meanwhile, and it has no timeout.
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// 获取消息，阻塞直到有消息到达
        /// </summary>
        public T GetMessage()
        {
            return GetMessage(Timeout.Infinite);
        }

        /// <summary>
        /// 消息数量
        /// </summary>
        public int Count
        {
            get
            {
                int count;
                lock (m_queue)
                {
                    count = m_queue.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// 获取消息
        /// </summary>
        /// <param name="millisecondsTimeout">等待超时时间</param>
        public T GetMessage(int millisecondsTimeout)
        {
            T t = default(T);
            WaitHandle[] waitHandles;
            if (m_associate != null)
            {
                waitHandles= new WaitHandle[2] { m_incoming, m_associate };
            }
            else
            {
                waitHandles = new WaitHandle[1] { m_incoming };
            }
            // Index 0 means the semaphore was acquired, so at least one item is queued. Index 1
            // (associate signalled) or WaitTimeout leaves t as default(T). If both handles are
            // signalled, WaitAny reports the lower index, so the semaphore wins.
            if (WaitHandle.WaitAny(waitHandles, millisecondsTimeout) == 0)
            {
                lock (m_queue)
                {
                    t = m_queue.Dequeue();
                }
            }
            return t;
        }
    }
}
