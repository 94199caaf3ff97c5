/*
 * Starts the program by passing the command-line arguments to a new Application's Startup.
 */
using System;
using BelnoZo.Presentation;

namespace BelnoZo
{
    class Program
    
    {
        [STAThread]
         static void Main(string[] args)
         {
             new Application().Startup(args);
         }
    }
    
}
