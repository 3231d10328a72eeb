/*
 * Base for drop targets of item type T. Update watches whether the mouse is over m_Collider and
 * calls OnDragEnter or OnDragExit once per crossing. It does so only while a dragged item exists
 * that CanDrop accepts.
 */
using UnityEngine;

    public abstract class DropHandler<T> : BaseBehaviour
    {
        public Collider2D m_Collider;

        protected abstract void OnDrop(T item);
        protected abstract bool CanDrop(T item);

        /// <summary>
        /// A null item is never offered, but OnDragExit runs in every case, so the enter state is
        /// undone after any drop.
        /// </summary>
        public void Drop(T item)
        {
            if (item != null)
            {
                if (CanDrop(item))
                {
                    OnDrop(item);
                }
            }

            OnDragExit();
        }

        protected virtual void OnDragEnter()
        {}

        protected virtual void OnDragExit()
        {}

        private bool m_OverlapMouse;

        /// <summary>
        /// Static in a generic class, so one slot is shared by every handler of the same T and kept
        /// separate for each T.
        /// </summary>
        public static T draggingItem;

        private void Update()
        {
            if(m_Collider != null)
            {
                if(m_Collider.OverlapPoint(Input.mousePosition))
                {
                    // m_OverlapMouse records the last state, so hooks fire on crossings and not on
                    // every frame.
                    if(!m_OverlapMouse)
                    {
                        m_OverlapMouse = true;
                        if(draggingItem != null)
                        {
                            if(CanDrop(draggingItem))
                            {
                                OnDragEnter();
                            }
                        }
                    }
                }
                else
                {
                    if (m_OverlapMouse)
                    {
                        m_OverlapMouse = false;
                        if (draggingItem != null)
                        {
                            if (CanDrop(draggingItem))
                            {
                                OnDragExit();
                            }
                        }
                    }
                }
            }
        }
    }
