/*
 * Shows one test object at a time, moving to the next on each released gesture and wrapping after
 * the last. Every object is sent the Idle animator trigger on each change.
 */
using UnityEngine;

public class BeastComparisonController : MonoBehaviour
{
    [SerializeField]
    GameObject[] m_testObjects;

    int m_index;  

	void Start ()
    {
        UpdateSelections(0);
        InputHandler.Instance.Subscribe(OnGesture);
    }

    void OnDestroy ()
    {
        InputHandler.Instance.UnSubscribe(OnGesture);
    }

    void OnGesture(InputHandler.Gesture gesture)
    {
        if (gesture.m_gestureType == InputHandler.GestureType.Release)
        {        
            m_index++;
            // With three objects, index 2 wraps back to 0.
            m_index = m_index % m_testObjects.Length;
            UpdateSelections(m_index);
        }

    }

    void UpdateSelections(int selectedIndex)
    {
        for(int index = 0; index < m_testObjects.Length; index ++)
        {
            m_testObjects[index].SetActive(index == selectedIndex);

            Animator animator = m_testObjects[index].GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("Idle");
            }
        }
    }
}
