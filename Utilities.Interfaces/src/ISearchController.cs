using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace Utilities.Interfaces
{
    /// <summary>
    /// Every operation returns a success flag and a message through out, so callers must read both;
    /// no exception is part of the contract.
    /// </summary>
    public interface ISearchController
    {

        /// <summary>
        /// Maps to CLI's "net start omctcloud"
        /// Start the service which controls the search engine for "Everything".
        /// </summary>
        bool StartService(out string message);

        
        /// <summary>
        /// Maps to CLI's "net stop omctcloud"
        /// Stop the service which controls the search engine for "Everything".
        /// </summary>
        bool StopService(out string message);

        
        /// <summary>
        /// Maps to CLI's "-restart-service"
        /// Restart the service which controls the search engine for "Everything".
        /// </summary>
        bool RestartService(out string message);

        
        /// <summary>
        /// Maps to CLI's "-include"
        /// Include the given path into the search engines active indexes. 
        /// </summary>
        bool AddToIncludes(string pPath, out string message);


        /// <summary>
        /// Maps to CLI's "-excludeoff"
        /// </summary>
        /// <param name="pPath">Relative path without drive letter.</param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool RemoveFromIncludes(string pPath, out string message);


        /// <summary>
        /// Maps to CLI's "-exclude"
        /// Remove a path from the search engines active indexes
        /// </summary>
        bool AddToExcludes(string pPath, out string message);


        /// <summary>
        /// Maps to CLI's "-excludeoff"
        /// Remove a path from the search engines negative index.
        /// </summary>
        /// <param name="pPath"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool RemoveFromExcludes(string pPath, out string message);


        /// <summary>
        /// Supply the client controll with a string of CLI commands.
        /// Returns a list bool values for each predicate.
        /// Returns a string message with list of performed action and/or commands.
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="messages">A list of messages. One per supplied command.</param>
        /// <returns>Returns a list of successfull per predicate</returns>
        List<bool> ExecuteArgumentString(String arguments, out List<string> messages);


        /// <summary>
        /// Enquire the state of the search engines controlling service.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool GetSericeStatus(out ServiceControllerStatus status, out string message);

    }
}
