using System.Collections.Generic;

namespace Yarn.Analysis {
    /// <summary>
    /// The base class for any class that takes a
    /// <see cref="Yarn.Program"/> and produces a number of
    /// <see cref="Yarn.Analysis.Diagnosis"/> objects.
    /// </summary>
    internal abstract class CompiledProgramAnalyser  {
        /// <summary>
        /// Called by the <see cref="Analyser"/>, this method tells the
        /// analyser to analyse the provided <see cref="Program"/>. 
        /// </summary>
        /// <param name="program">The program to analyse.</param>
        /// <remarks>
        /// After this method is invoked, call <see
        /// cref="GatherDiagnoses"/> to get the results.
        /// </remarks>
        public abstract void Diagnose(Program program);

        /// <summary>
        /// Gathers diagnoses from this analyser.
        /// </summary>
        /// <remarks>
        /// Before you call this method, you must call <see cref="Diagnose"/> 
        /// to provide the analyser with a Program to analyse.
        /// </remarks>
        public abstract IEnumerable<Diagnosis> GatherDiagnoses();
    }
}
