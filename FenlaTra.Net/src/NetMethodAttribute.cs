/*
 * Marks a method as callable over the network and, once bound to its MethodInfo, maps the caller's
 * argument array onto that method's parameters. SetMethod builds one argument source per
 * parameter. A parameter typed NetServerConnection or NetConnection receives the current
 * connection, and every other parameter takes the next element of the caller's array. Invoke then
 * assembles the real argument list from those sources and calls the method on the given service,
 * so SetMethod must run before Invoke.
 */
using System;
using System.Reflection;

namespace FenlaTra.Net
{
    /// <summary>
    /// 方法特性，标注方法是一个Net服务方法。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class NetMethodAttribute : Attribute
    {
        private interface IArgumentSource
        {
            Object GetValue(NetServerConnection conn, Object[] argus);
        }
        /// <summary>
        /// Returns a fixed slot of the caller's array; the slot number counts only ordinary
        /// parameters, not connection ones.
        /// </summary>
        private class IndexArgument : IArgumentSource
        {
            int index;
            public IndexArgument(int index)
            {
                this.index = index;
            }
            public Object GetValue(NetServerConnection conn, Object[] argus)
            {
                return argus[index];
            }
        }
        private class ConnectionArgument : IArgumentSource
        {
            public Object GetValue(NetServerConnection conn, Object[] argus)
            {
                return conn;
            }
        }

        String name;
        Boolean ignoreSendResult;

        MethodInfo minfo;
        bool hasSpecialArguments;
        IArgumentSource[] arguments;

        public NetMethodAttribute(String name)
        {
            this.name = name;
        }
        public NetMethodAttribute()
        {
        }

        public String Name 
        {
            get { return name; }
            internal set { name = value; }
        }
        
        //忽略发送返回的结果
        public Boolean IgnoreSendResult
        {
            get { return ignoreSendResult; }
            set { ignoreSendResult = value; }
        }

        internal void SetMethod(MethodInfo minfo)
        {
            this.minfo = minfo;

            ParameterInfo[] pis = this.minfo.GetParameters();
            int parLen = pis.Length;
            arguments = new IArgumentSource[parLen];
            // customIndex advances only for ordinary parameters. Example: for (NetServerConnection
            // c, int a, string b) the sources are connection, index 0 and index 1, so the caller
            // sends just two values.
            int customIndex = 0;
            for (int i = 0; i < parLen; i++)
            {
                Type lType = pis[i].ParameterType;
                if (lType == typeof(NetServerConnection) || lType == typeof(NetConnection))
                {
                    //信息为当前连线
                    arguments[i] = new ConnectionArgument();
                    hasSpecialArguments = true;
                }
                else
                {
                    arguments[i] = new IndexArgument(customIndex++);
                }
            }
        }

        internal Object Invoke(NetServiceBase service, NetServerConnection conn, Object[] argus)
        {
            Object[] trueArgus;
            // With no connection parameter the caller's array is passed through unchanged, so its
            // length must equal the method's parameter count.
            if (hasSpecialArguments)
            {
                int parLen = arguments.Length;
                trueArgus = new Object[parLen];
                for (int i = 0; i < parLen; i++)
                {
                    trueArgus[i] = arguments[i].GetValue(conn, argus);
                }
            }
            else
            {
                trueArgus = argus;
            }
            return minfo.Invoke(service, trueArgus);
        }
    }
}
