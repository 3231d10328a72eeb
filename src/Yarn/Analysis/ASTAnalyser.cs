using System.Collections.Generic;

namespace Yarn.Analysis {
    /// <summary>
    /// The base class for any class that analyses an AST and produces
    /// diagnoses.
    /// </summary>
    internal abstract class ASTAnalyser  {
        
        /// <summary>
        /// Given an <see cref="Parser.Node"/>, produce zero or more
        /// diagnoses.
        /// </summary>
        /// <param name="node">The node to analyse.</param>
        /// <returns>One or more diagnoses.</returns>
        public abstract IEnumerable<Diagnosis> Diagnose(Parser.Node node);
    }
}
