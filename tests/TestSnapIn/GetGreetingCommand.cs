/*
 * A minimal cmdlet for the snap-in tests: get-greeting takes a required name and writes "Hello, "
 * followed by it.
 */
using System.Management.Automation;

namespace TestSnapIn
{
    [Cmdlet("Get", "Greeting")]
    public class GetGreetingCommand : Cmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            WriteObject("Hello, " + Name);
        }
    }
}
