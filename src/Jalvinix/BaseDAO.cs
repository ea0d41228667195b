/*
 * Serializable base type whose Create method always returns null.
 */
using System;

    [Serializable]
    public class BaseDAO {
        public BaseDAO Create() {
            return null;
        }
    }
