/*
 * Once in Start, copies the inspector-set picking flag into the Animator's "picking" bool, if an
 * Animator is attached.
 */
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    public class Elster : MonoBehaviour
    {
        public bool picking;

        private Animator m_Animator;

        private void Start()
        {
            m_Animator = GetComponent<Animator>();

            if (m_Animator != null)
            {
                m_Animator.SetBool("picking", picking);
            }
        }
    }
}
