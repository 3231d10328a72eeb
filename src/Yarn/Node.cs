using System.Collections.Generic;

namespace Yarn
{
    // A single node
    internal class Node
    {
        public string name;                     // name, as in "title: xxx"
        public List<Instruction> instructions;  // what to run
        public string sourceTextStringID; // The source ID for the string that represents this node's raw text.
        
        public Dictionary<string, int> labels;  // labels for flow control

        /// <summary>
        /// Both collections start empty, never null, so callers can add to them without checks.
        /// </summary>
        public Node()
        {
            instructions = new List<Instruction>();
            labels = new Dictionary<string, int>();
        }
    };
}
