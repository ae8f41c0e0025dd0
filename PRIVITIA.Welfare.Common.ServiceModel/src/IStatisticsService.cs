/*
 * Internal disposable wrapper exposing a channel of type TChannel; out variance allows assignment
 * to a handle of a base channel type.
 */
using System;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    interface IStatisticsService<out TChannel> : IDisposable
    {
        TChannel Channel { get; }
    }
}
