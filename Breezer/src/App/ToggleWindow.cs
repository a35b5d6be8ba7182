/*
 * Defines ToggleWindow as a MediaPanel whose own code is just a constructor calling
 * InitializeComponent. Its behaviour comes from the base type and that component setup.
 */
using System.Windows;
using System.Windows.Controls;
namespace App
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Diagnostics;
    using global::System.Reflection;
    using global::System.Runtime.CompilerServices;
    using global::System.Windows.Controls.Primitives;
    using global::System.Windows.Data;
    public sealed partial class ToggleWindow : MediaPanel
    {
        public ToggleWindow()
        {
            InitializeComponent();
        }
    }
}
