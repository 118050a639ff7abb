/*
 * Contracts for objects that expose a Frequency and refresh chosen DisplayElements on request; the
 * link variant also supplies its link IDs and an event raised when they change.
 */
using System;
using System.Collections.Generic;
using VelriTro.Engine.Constant;


namespace VelriTro.WPFGUI.Interfaces
{
    public interface IRefreshable
    {
        DisplayElements Elements { get; }

        int Frequency { get; }

        void StartRefresh(DisplayElements displayElements);
    }

    public interface IRefreshableLinks : IRefreshable
    {
        event EventHandler LinksIDsChanged;

        IEnumerable<Int64> GetLinkIDs();
    }
}
