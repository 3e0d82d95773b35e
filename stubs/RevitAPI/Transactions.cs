// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: transactions and failure
// handling. A transaction keeps its state; it does not undo changes on roll-back.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();

        public Transaction(Document document) : this(document, string.Empty) { }

        public Transaction(Document document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public TransactionStatus Start() => Start(name);

        /// <summary>
        /// The stub accepts an empty name, while Revit's Start fails when the transaction has no
        /// name.
        /// </summary>
        public TransactionStatus Start(string transactionName)
        {
            if (status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has already been started.");
            name = transactionName;
            status = TransactionStatus.Started;
            return status;
        }

        /// <summary>
        /// Commit only changes the status here, while Revit's commit also runs failure processing,
        /// including the preprocessor set through SetFailureHandlingOptions.
        /// </summary>
        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            status = TransactionStatus.RolledBack;
            return status;
        }

        public bool HasStarted() => status == TransactionStatus.Started;

        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;

        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
            failureHandlingOptions = options;
        }

        // A transaction still open when disposed is rolled back.
        public void Dispose()
        {
            if (status == TransactionStatus.Started)
                RollBack();
        }
    }

    public class FailureHandlingOptions
    {
        private IFailuresPreprocessor preprocessor;

        internal FailureHandlingOptions() { }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor failuresPreprocessor)
        {
            preprocessor = failuresPreprocessor;
            return this;
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult
    {
        Continue
    }

    public enum FailureSeverity
    {
        Warning
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity severity;

        internal FailureMessageAccessor(FailureSeverity severity)
        {
            this.severity = severity;
        }

        public FailureSeverity GetSeverity() => severity;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;

        internal FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            this.messages = new List<FailureMessageAccessor>(messages);
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>(messages);

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
                throw new ArgumentException("The failure is not a warning.");
            messages.Remove(failure);
        }
    }
}
