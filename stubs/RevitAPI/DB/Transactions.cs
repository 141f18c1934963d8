// Stand-in for Autodesk Revit's API: transactions that track their status and hand their failures to a preprocessor; as in Revit,
// only an open transaction (or a sub-transaction, which starts only inside one) makes the document modifiable, a transaction group
// does not, and neither a transaction nor a group starts inside an open transaction; a rollback undoes the elements added and deleted.
using System;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        internal bool ClearAfterRollback { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) { ClearAfterRollback = clearAfterRollback; return this; }
    }

    public abstract class TransactionBase : IDisposable
    {
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        protected TransactionBase(Document document) { Document = document; }

        protected Document Document { get; }

        public TransactionStatus GetStatus() { return _status; }
        public bool HasStarted() { return _status == TransactionStatus.Started; }
        public bool HasEnded() { return _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack; }

        public TransactionStatus Start()
        {
            if (HasStarted())
            {
                throw new Exceptions.InvalidOperationException("The transaction has already been started.");
            }
            if (this is SubTransaction ? !Document.IsModifiable : Document.IsModifiable)
            {
                throw new Exceptions.InvalidOperationException(this is SubTransaction ? "A sub-transaction can only be active inside an open Transaction."
                    : "Another transaction already started and has not been completed yet.");
            }
            Document.OpenTransactions += this is TransactionGroup ? 0 : 1;
            _journalMark = Document.JournalMark;
            return _status = TransactionStatus.Started;
        }

        private int _journalMark;

        public virtual TransactionStatus Commit() { return End(TransactionStatus.Committed); }

        /// <summary>Ends the transaction; the elements it added are taken out and those it deleted put back.</summary>
        public TransactionStatus RollBack()
        {
            TransactionStatus status = End(TransactionStatus.RolledBack);
            Document.RollBackTo(_journalMark);
            return status;
        }

        protected TransactionStatus End(TransactionStatus status)
        {
            if (!HasStarted())
            {
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            Document.OpenTransactions -= this is TransactionGroup ? 0 : 1;
            return _status = status;
        }

        public void Dispose()
        {
            if (HasStarted())
            {
                RollBack();
            }
        }
    }

    public class Transaction : TransactionBase
    {
        private FailureHandlingOptions _failureHandlingOptions = new FailureHandlingOptions();

        /// <summary>
        /// A transaction made without a name starts here all the same, whereas Revit's Start throws
        /// when the transaction has no valid name assigned.
        /// </summary>
        public Transaction(Document document) : this(document, string.Empty) { }
        public Transaction(Document document, string name) : base(document) { Name = name; }

        public string Name { get; set; }

        public TransactionStatus Start(string name) { Name = name; return Start(); }

        public FailureHandlingOptions GetFailureHandlingOptions() { return _failureHandlingOptions; }
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { _failureHandlingOptions = options; }
    }

    public class SubTransaction : TransactionBase
    {
        public SubTransaction(Document document) : base(document) { }
    }

    public class TransactionGroup : TransactionBase
    {
        public TransactionGroup(Document document) : this(document, string.Empty) { }
        public TransactionGroup(Document document, string name) : base(document) { Name = name; }

        public string Name { get; set; }
        public void SetName(string name) { Name = name; }
        public TransactionStatus Start(string name) { Name = name; return Start(); }
        public TransactionStatus Assimilate() { return Commit(); }
    }
}
