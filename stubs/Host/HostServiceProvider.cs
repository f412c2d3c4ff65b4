// Stand-in for the IDE's service provider that sites packages: it hands out the host services
// registered with ATServiceProvider, by service type GUID.
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Teltarex.Studio.Services;

namespace HostStandIns
{
    public class HostServiceProvider : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            object service = ATServiceProvider.GetService(guidService);
            ppvObject = service == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(service);
            return service == null ? VSConstants.E_NOINTERFACE : VSConstants.S_OK;
        }
    }
}
