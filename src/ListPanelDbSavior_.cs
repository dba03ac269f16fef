/*
 * Declares ListPanelDbSavior_, an empty class with no members.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListPanelDbSavior_
{
}
