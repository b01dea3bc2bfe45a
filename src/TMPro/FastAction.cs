/*
 * Ordered listener lists for zero to three arguments, each pairing a linked list that keeps call
 * order with a dictionary from delegate to its list node. Add ignores duplicates, Remove unlinks a
 * node directly through the dictionary without scanning, and Call invokes listeners front to back.
 */
using System.Collections.Generic;
using System;

namespace TMPro {
    public class FastAction {
        public FastAction() {
        }

        /// <summary>
        /// Delegates compare equal when they share target and method, so adding the same method
        /// again is ignored and it runs once per Call; a null delegate throws from the dictionary
        /// lookup.
        /// </summary>
        public void Add(Action rhs) {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        /// <summary>
        /// Removing a delegate that was never added does nothing.
        /// </summary>
        public void Remove(Action rhs) {
            LinkedListNode<Action> node;
            if (lookup.TryGetValue(rhs, out node)) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        /// <summary>
        /// Next is read after each invocation, so listeners added during a Call are reached in the
        /// same pass.
        /// </summary>
        public void Call() {
            for (var node = delegates.First; node != null; node = node.Next) {
                node.Value();
            }
        }

        /// <summary>
        /// The list and dictionary must stay in step, each entry in one matching exactly one in the
        /// other, which Add and Remove keep by always updating both.
        /// </summary>
        LinkedList<Action> delegates = new LinkedList<Action>();
        Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();
    }

    /// <summary>
    /// The generic variants repeat the same logic, passing the Call arguments to every listener in
    /// order.
    /// </summary>
    public class FastAction<A> {
        public FastAction() {
        }

        public void Add(Action<A> rhs) {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        public void Remove(Action<A> rhs) {
            LinkedListNode<Action<A>> node;
            if (lookup.TryGetValue(rhs, out node)) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a) {
            for (var node = delegates.First; node != null; node = node.Next) {
                node.Value(a);
            }
        }

        LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
        Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();
    }

    public class FastAction<A, B> {
        public FastAction() {
        }

        public void Add(Action<A, B> rhs) {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        public void Remove(Action<A, B> rhs) {
            LinkedListNode<Action<A, B>> node;
            if (lookup.TryGetValue(rhs, out node)) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b) {
            for (var node = delegates.First; node != null; node = node.Next) {
                node.Value(a, b);
            }
        }

        LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
        Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();
    }

    public class FastAction<A, B, C> {
        public FastAction() {
        }

        public void Add(Action<A, B, C> rhs) {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }
        public void Remove(Action<A, B, C> rhs) {
            LinkedListNode<Action<A, B, C>> node;
            if (lookup.TryGetValue(rhs, out node)) {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b, C c) {
            for (var node = delegates.First; node != null; node = node.Next) {
                node.Value(a, b, c);
            }
        }

        LinkedList<Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
        Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();
    }
}
