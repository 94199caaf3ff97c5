/*
 * Base for tasks that send one pipe message and process its typed response. A derived constructor
 * sets PipeMsg; SendAsync then builds a Pipe for the configured URL and sends the message with the
 * task itself as handler. Handle converts the incoming response to T, runs the derived RunHandler,
 * reports any exception, and finally raises OnPipeMsgHandled.
 */
using System;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public abstract class BasePipeTask<T> : IPipeMsgHandler, BelnoZo.Business.Pipe.PipeTasks.IBasePipeTask<T> where T : BasePipeMsgResponse
    {   // T is the Type of Response Msg

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(BasePipeTask<T>));
        /// <summary>
        /// Must be set through PipeMsg, normally in the derived constructor, before SendAsync is
        /// called.
        /// </summary>
        private BasePipeMsg _objPipeMsg;
        

        public delegate void PipeMsgHandledEventHandler(object sender, PipeMsgHandledEventArgs<T> e); 
        public event PipeMsgHandledEventHandler OnPipeMsgHandled;

        private IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }

        public void SendAsync()
        {
            Pipe objPipe = this.CreatePipe(_objPipeMsg);
            objPipe.SendAsync(_objPipeMsg, this );            
        }

        public abstract void RunHandler(T pResponse);

        public void Handle(BasePipeMsgResponse pResponse)
        {
            // Try and cast the message as the correct sort of Response Type
            T pipeMsg = pResponse as T;

            // if it's not the correct type of PipeMsgReponse then create one of the correct type and populate it with response fields..
            if ( pipeMsg == null)
            {
                // Convert to Default PipeResponse
                if ( pResponse is DefaultPipeMsgResponse)
                {
                    // Derives the factory key from T's name, so
                    // CheckAccountConfirmedPipeMsgResponse becomes CheckAccountConfirmed, and the
                    // new instance receives the original Code and Description.
                    string name = typeof(T).Name.Replace("PipeMsgResponse", string.Empty);

                    pipeMsg  = PipeMsgResponseFactory.CreateInstance(name, pResponse.Code, pResponse.Description) as T;
                }
                else
                {   
                    // Any other mismatched type is reported and leaves pipeMsg null, so RunHandler
                    // is skipped.
                    ErrorReporter.report(LogCode.SEND_PIPE_MSG, "Failed to cast BasePipeMsgResponse to Type " + typeof(T).ToString() + " in " + this.GetType().ToString(), true);
                }
                
            }

            // Handle it properly...
            try
            {
                if ( pipeMsg != null)
                { 
                    RunHandler( pipeMsg );
                }
            }
            catch (Exception pException)
            {
                // Exceptions from RunHandler are reported and swallowed so the event below still
                // fires.
                ErrorReporter.report(LogCode.SEND_PIPE_MSG, "An exception occurred when handling the response of the " + this.GetType().ToString(), pException);
            }

            // Raised even when pipeMsg is null, so subscribers must allow a null Response.
            if ( OnPipeMsgHandled != null)
            {
                OnPipeMsgHandled(this, new PipeMsgHandledEventArgs<T>(pipeMsg));
            }
            else
            {
                log.Debug("PipeMsgTask Completed ... but no one was listening !");
            }

        }

        

        private Pipe CreatePipe(BasePipeMsg pMsg)
        {
            return new Pipe(GetPipeUrl(pMsg));
        }
        private string GetPipeUrl(BasePipeMsg pMsg)
        {
            // The message argument is ignored; every task uses Settings.DefaultPipeUrl.
            return Settings.DefaultPipeUrl;
        }

        protected BasePipeMsg PipeMsg
        {
            get { return _objPipeMsg; }
            set { _objPipeMsg = value; }
        }
        
    }
}
