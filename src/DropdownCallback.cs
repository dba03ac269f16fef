/*
 * Receives a dropdown's selected index and takes no action on it.
 */
using UnityEngine;

public class DropdownCallback : MonoBehaviour
{
    public void OnValueChanged(int result)
    {
    }
}
