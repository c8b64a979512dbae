/*
 * Resolves a method name to a NetMethod-marked member of the concrete service and invokes it with
 * the caller's arguments. The name table is built lazily on the first call by reflecting over
 * public and non-public instance methods, then read under a reader lock on every call. NetService
 * adds the name under which a server registers the service.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace FenlaTra.Net
{
    public abstract class NetServiceBase
    {
        private ReaderWriterLock methodLock = new ReaderWriterLock();
        
        //保存所有的方法
        private Dictionary<String, NetMethodAttribute> dicMethods;

        internal object InnerInvoke(NetServerConnection conn, String method, object[] argus, out bool ignoreSendResult)
        {
            NetMethodAttribute methodObj;
            if (dicMethods == null)
            {
                methodLock.AcquireWriterLock(NetUtils.CT_LockTimeout);
                try
                {
                    // The second null test under the writer lock stops two concurrent first
                    // callers from both building the table, and dicMethods is assigned only once
                    // the table is complete.
                    if (dicMethods == null)
                    {
                        Dictionary<String, NetMethodAttribute> dicTmp = new Dictionary<String, NetMethodAttribute>();
                        MethodInfo[] methods = this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
                        if (methods != null)
                        {
                            foreach (MethodInfo mi in methods)
                            {
                                Object[] attrs = mi.GetCustomAttributes(typeof(NetMethodAttribute), true);
                                if (attrs != null && attrs.Length > 0)
                                {
                                    NetMethodAttribute attr = (NetMethodAttribute)attrs[0];
                                    // The key is the attribute's Name, or the method name when
                                    // none was given; if two methods share a key, the later one in
                                    // reflection order replaces the earlier.
                                    if (String.IsNullOrEmpty(attr.Name)) attr.Name = mi.Name;
                                    attr.SetMethod(mi);

                                    dicTmp[attr.Name] = attr;
                                }
                            }
                        }
                        dicMethods = dicTmp;
                    }
                }
                finally
                {
                    methodLock.ReleaseWriterLock();
                }
            }

            methodLock.AcquireReaderLock(NetUtils.CT_LockTimeout);
            try
            {
                dicMethods.TryGetValue(method, out methodObj);
            }
            finally
            {
                methodLock.ReleaseReaderLock();
            }

            //调用方法
            if (methodObj == null)
            {
                throw new Exception(String.Format("方法“{0}”不存在！", method));
            }
            // The flag is copied out before the call, so the caller knows whether to send the
            // result back.
            ignoreSendResult =  methodObj.IgnoreSendResult;
            return methodObj.Invoke(this, conn, argus);
        }
    }

    /// <summary>
    /// 服务类
    /// </summary>
    public abstract class NetService : NetServiceBase
    {
        private String serviceName;

        public NetService(String serviceName)
        {
            this.serviceName = serviceName;
        }

        public String ServiceName { get { return serviceName; } }
    }
}
