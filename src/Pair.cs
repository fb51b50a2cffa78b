namespace Galvetix
{
    /// <summary>
    /// Two values held together, as Measure pairs the inner units of two measures.
    /// </summary>
    internal sealed class Pair<TX, TY>
    {
        private readonly TX _x;

        private readonly TY _y;

        public Pair(TX x, TY y)
        {
            this._x = x;
            this._y = y;
        }

        public TX X
        {
            get { return this._x; }
        }

        public TY Y
        {
            get { return this._y; }
        }
    }
}
