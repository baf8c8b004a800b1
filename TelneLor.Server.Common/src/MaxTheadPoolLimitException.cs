/*
 * ApplicationException whose fixed message says no new task could start because every allowed
 * threadpool thread is busy.
 */
using System;

namespace TelneLor.Server.Common
{
    [Serializable]
    public class MaxTheadPoolLimitException : ApplicationException
    {
        public MaxTheadPoolLimitException()
            : base("A new task could not be created because the maximum number of threadpool threads are already in use.")
        { }
    }
}
