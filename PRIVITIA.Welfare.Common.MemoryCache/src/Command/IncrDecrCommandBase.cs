using System.Globalization;
using System.Text;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public abstract class IncrDecrCommandBase : CommandBase
    {
        protected delegate ulong IncrDecrFunc(ulong value, ulong incrDecr);

        private readonly IncrDecrFunc _incrDecrFunc;

        public string Key { get; set; }
        public ulong Value { get; set; }

        protected IncrDecrCommandBase(ICacheContext cacheContext, IncrDecrFunc incrDecrFunc)
            : base(cacheContext)
        {
            _incrDecrFunc = incrDecrFunc;
        }

        public override Result Execute()
        {
            using (CacheContext.AcquireWriterLock())
            {
                IncrCommands();

                var obj = CacheContext.GetKey(Key);

                if (obj == null)
                {
                    IncrMisses();
                    return new Result(Constants.StatusNotFound);
                }

                var s = new UTF8Encoding().GetString(obj.Data);

                ulong v;

                if (!ulong.TryParse(s, out v))
                    return new Result($"{Constants.StatusServerError} {s} is not a valid number");

                v = _incrDecrFunc(v, Value);

                s = v.ToString(CultureInfo.InvariantCulture);

                var b = new UTF8Encoding().GetBytes(s);

                CacheContext.SetKey(Key, b, obj.Flags, obj.ExpTime);

                IncrHits();

                return new Result(s);
            }
        }

        protected abstract void IncrHits();
        protected abstract void IncrMisses();
        protected abstract void IncrCommands();
    }
}
