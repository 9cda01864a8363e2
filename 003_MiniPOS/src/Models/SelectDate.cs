/*
 * Wraps a single chosen date and time value as one object.
 */
using MiniPOS.Helpers;
using System;

namespace MiniPOS.Models
{
    public class SelectDate
    {
        public DateTime Date { get; set; }
    }
}
