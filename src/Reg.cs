using System.Windows;

namespace ESharper
{
}
