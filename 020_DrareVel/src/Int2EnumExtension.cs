/*
 * Converts ints and nullable ints to enum values with a fallback, and maps WEBAPI_WO_Status to
 * Omega_Test_Status.
 */
using System;

namespace DrareVel {
    public static class Int2EnumExtension {
        public static T IntOrNull2Enum<T>(this int? value, T defVal) {
            if (!value.HasValue) {
                return defVal;
            }
            // Enum.Parse accepts any numeric string even when no member has that value, so
            // IsDefined is what sends undefined numbers to defVal. A T that is not an enum makes
            // Enum.Parse throw.
            T eVal = (T)Enum.Parse(typeof(T), value.ToString());
            if (!Enum.IsDefined(typeof(T), eVal)) {
                return defVal;
            }
            return eVal;
        }
        public static T Int2Enum<T>(this int value, T defVal) {
            T eVal = (T)Enum.Parse(typeof(T), value.ToString());
            if (!Enum.IsDefined(typeof(T), eVal)) {
                return defVal;
            }
            return eVal;
        }
        public static T Int2Enum<T>(this int value) {
            // Falls back to default(T), the enum value whose number is 0.
            return value.Int2Enum(default(T));
        }
        public static Omega_Test_Status ToOmegaTestStatus(this WEBAPI_WO_Status status) {
            switch (status) {
                case WEBAPI_WO_Status.PENDING: return Omega_Test_Status.PENDING;
                case WEBAPI_WO_Status.PROCESSING: return Omega_Test_Status.PROCESSING;
                // COMPLETED and any other value map to COMPLETED.
                case WEBAPI_WO_Status.COMPLETED:
                default:
                    return Omega_Test_Status.COMPLETED;
            }
        }
    }
}
