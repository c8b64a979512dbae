/*
 * Exception that carries no message or data of its own, so code that catches it can only act on
 * its type.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class StopCalculateException : Exception
    {

        public StopCalculateException()
        {

        }
    }
}
