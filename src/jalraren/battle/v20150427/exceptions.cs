/*
 * Two exception types that carry only a message; tinyError also implements IRecoverableGameError.
 */
using System;

namespace jalraren.battle.v20150427
{
    class UnImplemented : Exception
    {
        public UnImplemented(string name) : base(name) {}
    }


    public class tinyError : Exception, IRecoverableGameError
    {
        public tinyError(string name) : base(name) {}
    }

}
