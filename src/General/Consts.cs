/*
 * Holds the character constant the code uses as its start symbol.
 */
using System;

namespace GCS.General
{
    public class Consts
    {
        public const Char START_SYMBOL = '$';
    }
    
}
