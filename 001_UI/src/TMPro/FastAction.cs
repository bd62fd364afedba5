/*
 * Keeps an ordered, duplicate-free list of callbacks and invokes them in the order they were
 * added. Each of the four classes pairs a linked list, which fixes call order, with a dictionary
 * from each delegate to its list node. Add can therefore reject a delegate already present, and
 * Remove unlinks its node directly instead of searching the list. The classes differ only in how
 * many arguments Call passes on to every handler.
 */
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction
    {
        /// <summary>
        /// Handlers in call order; new ones always go to the tail.
        /// </summary>
        private LinkedList<System.Action> delegates =
            new LinkedList<System.Action>();
        /// <summary>
        /// Maps each registered delegate to its node so Remove can unlink it without walking the
        /// list; delegate equality decides duplicates, so two separate delegates for the same
        /// method and target count as one.
        /// </summary>
        private Dictionary<System.Action, LinkedListNode<System.Action>> lookup =
            new Dictionary<System.Action, LinkedListNode<System.Action>>();

        /// <summary>
        /// A second Add of an equal delegate is ignored, so each handler runs once per Call and a
        /// single Remove drops it; a null handler throws from the dictionary lookup.
        /// </summary>
        public void Add(System.Action rhs)
        {
            if(lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        /// <summary>
        /// Removing a delegate that was never added, or was already removed, does nothing.
        /// </summary>
        public void Remove(System.Action rhs)
        {
            LinkedListNode<System.Action> node;
            if(lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }
        /// <summary>
        /// Walks from the head, so handlers run in the order they were first added; a handler added
        /// by a callee during the walk is appended to the tail and is reached in the same pass.
        /// With no handlers nothing happens.
        /// </summary>
        public void Call()
        {
            var current = delegates.First;
            while(current != null)
            {
                current.Value();
                current = current.Next;
            }
        }
    }

    /// <summary>
    /// Same registry for handlers taking one argument, which Call passes unchanged to each.
    /// </summary>
    public class FastAction<A>
    {
        private LinkedList<System.Action<A>> delegates =
            new LinkedList<System.Action<A>>();
        private Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>> lookup =
            new Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>>();

        public void Add(System.Action<A> rhs)
        {
            if(lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        public void Remove(System.Action<A> rhs)
        {
            LinkedListNode<System.Action<A>> node;
            if(lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }public void Call(A a)
        {
            var current = delegates.First;
            while(current != null)
            {
                current.Value(a);
                current = current.Next;
            }
        }
    }

    /// <summary>
    /// Two-argument form of the same registry.
    /// </summary>
    public class FastAction<A, B>
    {
        private LinkedList<System.Action<A, B>> delegates =
            new LinkedList<System.Action<A, B>>();
        private Dictionary<System.Action<A, B>, LinkedListNode<System.Action<A, B>>> lookup =
            new Dictionary<System.Action<A, B>, LinkedListNode<System.Action<A, B>>>();

        public void Add(System.Action<A, B> rhs)
        {
            if(lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        public void Remove(System.Action<A, B> rhs)
        {
            LinkedListNode<System.Action<A, B>> node;
            if(lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }
        public void Call(A a, B b)
        {
            var current = delegates.First;
            while(current != null)
            {
                current.Value(a, b);
                current = current.Next;
            }
        }
    }

    /// <summary>
    /// Three-argument form of the same registry.
    /// </summary>
    public class FastAction<A, B, C>
    {
        private LinkedList<System.Action<A, B, C>> delegates =
            new LinkedList<System.Action<A, B, C>>();
        private Dictionary<System.Action<A, B, C>, LinkedListNode<System.Action<A, B, C>>> lookup =
            new Dictionary<System.Action<A, B, C>, LinkedListNode<System.Action<A, B, C>>>();

        public void Add(System.Action<A, B, C> rhs)
        {
            if(lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        public void Remove(System.Action<A, B, C> rhs)
        {
            LinkedListNode<System.Action<A, B, C>> node;
            if(lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }
        public void Call(A a, B b, C c)
        {
            var current = delegates.First;
            while(current != null)
            {
                current.Value(a, b, c);
                current = current.Next;
            }
        }
    }

}
