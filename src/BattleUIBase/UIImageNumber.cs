namespace BattleUIBase
{
    using UnityEngine;

    // An int shown with digit images; codeOffset holds one entry per digit: its offset (x, y) and its alpha (z).
    public class UIImageNumber : UIView
    {
        public int value = 0;
        public TextAnchor alignment = TextAnchor.MiddleCenter;
        public Vector3[] codeOffset = new Vector3[0];

        // Copies the offsets into codeOffset, as many as both hold
        public void SetCodeOffset(Vector3[] tOffset)
        {
            int tCount = Mathf.Min(codeOffset.Length, tOffset.Length);
            for (int i = 0; i < tCount; i++)
            {
                codeOffset[i] = tOffset[i];
            }
        }
    }
}
