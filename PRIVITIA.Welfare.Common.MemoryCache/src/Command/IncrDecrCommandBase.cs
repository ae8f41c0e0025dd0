/*
 * Shared logic for numeric increment and decrement. Under the writer lock it reads the stored
 * value as UTF-8 text and parses it as an unsigned 64-bit number. It then applies the function
 * given by the subclass and writes the new decimal text back with the item's flags and expiry
 * unchanged. Subclasses supply the function and the three statistics hooks.
 */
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

                var text = new UTF8Encoding().GetString(obj.Data);

                ulong number;

                // Text that is not an unsigned integer, such as "abc", gives a server error,
                // leaves the item as it is and counts neither a hit nor a miss.
                if (!ulong.TryParse(text, out number))
                    return new Result($"{Constants.StatusServerError} {text} is not a valid number");

                number = _incrDecrFunc(number, Value);

                text = number.ToString(CultureInfo.InvariantCulture);

                var data = new UTF8Encoding().GetBytes(text);

                CacheContext.SetKey(Key, data, obj.Flags, obj.ExpTime);

                IncrHits();

                return new Result(text);
            }
        }

        protected abstract void IncrHits();
        protected abstract void IncrMisses();
        protected abstract void IncrCommands();
    }
}
