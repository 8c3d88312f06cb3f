/*
 * Wraps an outcome as a status plus either data or the caught exception, so WordPress methods
 * return instead of throwing. Instances come only from the three factory methods, because the
 * constructor and all setters are private.
 */
using System;

namespace PririTor
{
    public class Result<T>
    {
        public ResultCode Status { get; private set; }
        public T Data { get; private set; }

        public Exception ExceptionDetails { get; private set; }

        private Result() { }

        /// <summary>
        /// Classifies by exception type: JSON errors, server-reported failure and WebException get
        /// their own codes; anything else, such as a FormatException from a date, becomes
        /// UnkownError. Data stays default.
        /// </summary>
        internal static Result<T> FromException(Exception ex)
        {
            var result = new Result<T>();
            if (ex is Newtonsoft.Json.JsonException)
            {
                result.Status = ResultCode.ParseError;
            }
            else if (ex is NoSuccessOnServerException)
            {
                result.Status = ResultCode.ServerError;
            }
            else if (ex is System.Net.WebException)
            {
                result.Status = ResultCode.WebError;
            }
            else
            {
                result.Status = ResultCode.UnkownError;
            }
            result.ExceptionDetails = ex;

            return result;
        }

        internal static Result<T> FromResult(T content)
        {
            return new Result<T>
            {
                Status = ResultCode.OK,
                Data = content
            };
        }

        internal static Result<T> FromResultCode(ResultCode code)
        {
            return new Result<T>
            {
                Status = code
            };
        }
    }
    
}
