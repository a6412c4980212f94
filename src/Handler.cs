/*
 * Runs at the start of each request the handler is mapped to. It calls a debug helper's static
 * BeginRequest through reflection, but only when that type can be loaded by name. It then lets
 * MasterPage.TransferIfRequired transfer quickstart page URLs to their default.aspx form.
 */
using System;
using System.Web;
using System.Web.Compilation;

namespace Samples.Precompiled
{
  public class Handler
  {
    /// <summary>
    /// A static method that can be referenced in Web.config to affect the beginning of every
    /// Http request that matches the handler declaration in Web.config.
    /// Typically, this method would be providing URL rewriting, but any logic can
    /// occur here.
    /// </summary>
    public static void BeginRequest(HttpContext context){
      Type FlyClientRuntimeDebugHelper = Type.GetType("NineRays.WebControls.FlyClientRuntimeDebugHelper,NineRays.WebControls.FlyTreeView");
      // Type.GetType returns null when the assembly or type is not found, so the reflection step
      // is simply skipped.
      if(FlyClientRuntimeDebugHelper != null){
        FlyClientRuntimeDebugHelper.InvokeMember("BeginRequest", System.Reflection.BindingFlags.InvokeMethod, null, null, new object[]{context});
      }

      MasterPage.TransferIfRequired(context);
    }
  }
}
