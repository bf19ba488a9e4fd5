/*
 * Reordering a list grid by dragging its rows: pressing a row and moving past a few pixels shows a
 * line where the row would land (on a canvas laid over the owner's DragGrid); releasing over
 * another row runs the owner's StockSorted command with the dragged security and the target,
 * Before it when dragged upwards, After it when dragged downwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using Privotec.Core;

namespace DrabeTia.Widgets;

/// <summary>A grid whose rows can be dragged: where the drop line is drawn, and the command that moves the rows.</summary>
public interface IDragDropable
{
    Grid DragGrid { get; }

    ICommand StockSorted { get; }
}

public class RowDragDropBehavior
{
    private const double StartDistance = 4;

    private readonly IDragDropable _owner;
    private DataGrid _grid;
    private Canvas _canvas;
    private DataGridRow _source;
    private Point _start;
    private bool _dragging;

    public RowDragDropBehavior(IDragDropable owner)
    {
        _owner = owner;
    }

    public void Attach(DataGrid grid)
    {
        _grid = grid;
        grid.AddHandler(InputElement.PointerPressedEvent, Pressed, handledEventsToo: true);
        grid.AddHandler(InputElement.PointerMovedEvent, Moved, handledEventsToo: true);
        grid.AddHandler(InputElement.PointerReleasedEvent, Released, handledEventsToo: true);
    }

    public void RemoveCanvas()
    {
        if (_canvas != null)
        {
            _owner.DragGrid?.Children.Remove(_canvas);
            _canvas = null;
        }
        _source = null;
        _dragging = false;
    }

    private void Pressed(object sender, PointerPressedEventArgs e)
    {
        if (!e.GetCurrentPoint(_grid).Properties.IsLeftButtonPressed)
        {
            return;
        }
        _source = RowAt(e.Source);
        _start = e.GetPosition(_grid);
        _dragging = false;
    }

    private void Moved(object sender, PointerEventArgs e)
    {
        if (_source == null)
        {
            return;
        }
        var position = e.GetPosition(_grid);
        if (!_dragging && Point.Distance(position, _start) < StartDistance)
        {
            return;
        }
        _dragging = true;
        var target = RowAt(_grid.InputHitTest(position) as Visual);
        if (target == null || _owner.DragGrid == null)
        {
            return;
        }
        if (_canvas == null)
        {
            _canvas = new Canvas { IsHitTestVisible = false };
            _owner.DragGrid.Children.Add(_canvas);
        }
        var top = target.TranslatePoint(new Point(0, target.GetIndex() > _source.GetIndex() ? target.Bounds.Height : 0), _owner.DragGrid);
        _canvas.Children.Clear();
        if (top.HasValue)
        {
            _canvas.Children.Add(new Line
            {
                StartPoint = new Point(0, top.Value.Y),
                EndPoint = new Point(_owner.DragGrid.Bounds.Width, top.Value.Y),
                Stroke = Brushes.Orange,
                StrokeThickness = 2
            });
        }
    }

    private void Released(object sender, PointerReleasedEventArgs e)
    {
        var source = _source;
        var dragging = _dragging;
        RemoveCanvas();
        if (!dragging || source == null)
        {
            return;
        }
        var target = RowAt(_grid.InputHitTest(e.GetPosition(_grid)) as Visual);
        if (target == null || target == source
            || source.DataContext is not SecurityGridRow<Security> moved || Security.IsNullOrBad(moved.Identity)
            || target.DataContext is not SecurityGridRow<Security> onto || Security.IsNullOrBad(onto.Identity))
        {
            return;
        }
        _owner.StockSorted?.Execute(new SelfStockSortedEventArgs
        {
            SortedOperator = target.GetIndex() > source.GetIndex()
                ? SelfStockSortedEventArgs.SORTED_OPERATOR.After
                : SelfStockSortedEventArgs.SORTED_OPERATOR.Before,
            ToBeMovedSecurities = new List<Security> { moved.Identity },
            TargetSecurity = onto.Identity
        });
    }

    private static DataGridRow RowAt(object element)
        => element as DataGridRow ?? (element as Visual)?.GetVisualAncestors().OfType<DataGridRow>().FirstOrDefault();
}
