/*
 * Carries the IAsyncResult of a finished asynchronous operation as event data, which handlers can
 * read or replace through the property.
 */
using System;

namespace Screen_Manager
{
    class OperationCompletedEventArgs:EventArgs
    {
        private IAsyncResult asyncResult;
        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }
        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
    }
}
