/*
 * Remotable object that forwards a text command, through reflection, to the target's public
 * ExecuteCommand method. SendCommand returns null when no WPF Application exists or the call
 * throws. Ping lets a caller check that the object can be reached.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Ixnerix.Breezer
{
  // http://msdn.microsoft.com/en-us/library/ms973857.aspx
  [Serializable]
  public class Proxy : MarshalByRefObject
  {
    private object targetInstance;

    public Proxy()
    {
    }

    public Boolean Ping()
    {
      return true;
    }

    /// <summary>
    /// Must be called before SendCommand; with no target, SendCommand returns null through its
    /// catch.
    /// </summary>
    public void SetTarget(object instance)
    {
      this.targetInstance = instance;
    }

    public object SendCommand(string command)
    {
      if (Application.Current == null)
      {
        return null;
      }
      try
      {
        Type t = this.targetInstance.GetType();
        MethodInfo m = t.GetMethod("ExecuteCommand");

        return m.Invoke(this.targetInstance, new object[] { command });
      }
      catch (Exception e)
      {
        return null;
      }
    }

    // ensures the MBRO object does not get removed
    // remarks: http://msdn.microsoft.com/en-us/library/ms973857.aspx
    public override Object InitializeLifetimeService()
    {
      // A null lease means the remoting lifetime service never expires this object.
      return null;
    }
  }
}
