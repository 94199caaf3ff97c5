using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        /// <summary>
        /// Written from its subclasses (the Unison output handlers): reacts to one kind of line Unison writes. match
        /// says whether the line is of its kind; execute tells the sync job (IHandlerCallback) what it means.
        /// </summary>
        public abstract class Handler
        {
            protected virtual bool match(string pInfo)
            {
                return false;
            }

            protected virtual void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
            }

            /// <summary>Executes when the line is of this handler's kind; says whether it was.</summary>
            public bool handle(IHandlerCallback pHandlerCallback, string pInfo)
            {
                if (!match(pInfo))
                    return false;
                execute(pHandlerCallback, pInfo);
                return true;
            }
        }

        /// <summary>Written from its subclasses: a handler whose lines match Pattern; executeMatch gets the match
        /// with its groups.</summary>
        public abstract class RegexHandler : Handler
        {
            protected abstract string Pattern { get; }

            protected abstract void executeMatch(IHandlerCallback pHandlerCallback, Match match);

            protected override bool match(string pInfo)
            {
                return Regex.IsMatch(pInfo, Pattern);
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                executeMatch(pHandlerCallback, Regex.Match(pInfo, Pattern));
            }
        }
    }

    /// <summary>Written from its caller (SyncJob): gives each line of Unison's output to every handler of this
    /// assembly whose kind it is.</summary>
    public static class HandlerFactory
    {
        private static readonly List<UnisonHandlers.Handler> _handlers = typeof(UnisonHandlers.Handler).Assembly.GetTypes()
            .Where(t => typeof(UnisonHandlers.Handler).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .OrderBy(t => t.FullName)
            .Select(t => (UnisonHandlers.Handler)Activator.CreateInstance(t)).ToList();

        /// <summary>Says whether any handler took the line.</summary>
        public static bool handle(string pLine, IHandlerCallback pHandlerCallback)
        {
            bool handled = false;
            foreach (UnisonHandlers.Handler handler in _handlers)
                handled |= handler.handle(pHandlerCallback, pLine);
            return handled;
        }
    }
}
