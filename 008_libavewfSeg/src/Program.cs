/*
 * Prints each command-line argument, then constructs a Segmenter, which does the whole job; any
 * exception is dropped.
 */
using System;

namespace libavewfSeg
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                foreach (var _a in args)
                {
                    Console.WriteLine(_a);

                }

                Segmenter _Segmenter = new Segmenter(args);
            }
            catch
            { }


        }
    }
}
