/*
 * Relays four named signals, each through its Ctr method, to the handler that CutController's
 * eleven-item path assigns; these four call their handler directly, so it must be assigned first.
 */
using UnityEngine;

public class WfController : MonoBehaviour
{
    public delegate void wInEnd();
    public delegate void wInOutHalf();
    public delegate void wInOutEnd();
    public delegate void wOut11StartEnd();
    public System.Action actionDelegate;
    public wOut11StartEnd wOut11StartEndDelegate;
    public wInEnd wInEndDelegate;
    public wInOutHalf wInOutHalfDelegate;
    public wInOutEnd wInOutEndDelegate;

    public void onAction()
    {
        // actionDelegate is optional: a null value leaves onAction doing nothing.
        if (actionDelegate != null)
        {
            actionDelegate();
        }
    }

    public void wOut11StartEndCtr()
    {
        wOut11StartEndDelegate();
    }

    public void wInEndCtr()
    {
        wInEndDelegate();
    }

    public void wInOutHalfCtr()
    {
        wInOutHalfDelegate();
    }

    public void wInOutEndCtr()
    {
        wInOutEndDelegate();
    }
}
