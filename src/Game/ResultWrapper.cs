/*
 * Mutable box through which signal handlers return a value to dispatchers.
 */
namespace Game {
    public class ResultWrapper<T>
    {
        private T wrappedValue;

        public T Value
        {
            get { return wrappedValue; }
            set { wrappedValue = value; }
        }
    }
}
