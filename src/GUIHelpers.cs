/*
 * Builds the four-way navigation links between GUIItems, either to the nearest item on each side
 * or by the order of a list. The closest variants compare every item with every other and
 * overwrite both links of one axis on each item; items with pressOnSelect get that axis cleared,
 * though they stay candidates for others to link to. The in-order variants chain consecutive items
 * and leave the first item's backward link and the last item's forward link as they were.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUIHelpers
{
    /// <summary>
    /// Minimum offset along the axis for another item to count as lying on that side; items within
    /// 0.1 share a column or row.
    /// </summary>
    static float connectMinDistance = 0.1f;
    /// <summary>
    /// Connects items Horizontally to their closest items
    /// </summary>
    /// <param name="items"></param>
    public static void ConnectClosestHorizontal(IEnumerable<GUIItem> items)
    {
        foreach (var item in items)
        {
            // A pressOnSelect item gets no outgoing horizontal links, so navigation never
            // continues from it.
            if (item.pressOnSelect)
            {
                item.nextItemRight = null;
                item.nextItemLeft = null;
                continue;
            }

            GUIItem next = null;
            GUIItem prev = null;
            float nextDist = float.MaxValue;
            float prevDist = float.MaxValue;

            foreach (var otherItem in items)
            {
                // The distance includes z. An item compared with itself has an offset of 0 and is
                // never chosen.
                float dist = Vector3.Distance(item.transform.position, otherItem.transform.position);
                // The nearest item by full 2D distance on the right side wins, so a near item
                // slightly right but far up or down can beat one straight to the right; items in
                // the same column are no candidates.
                if (otherItem.transform.position.x - item.transform.position.x > connectMinDistance && dist < nextDist)
                {
                    nextDist = dist;
                    next = otherItem;
                }

                if (item.transform.position.x - otherItem.transform.position.x > connectMinDistance && dist < prevDist)
                {
                    prevDist = dist;
                    prev = otherItem;
                }
            }

            // next is only set when its offset already exceeded connectMinDistance, so this yields
            // next or null. Items at x 0, 0.05 and 1 give the first one the item at 1 as its right
            // link, since 0.05 is too close.
            item.nextItemRight = next && Mathf.Abs(next.transform.position.x - item.transform.position.x) > connectMinDistance ? next : null;
            item.nextItemLeft = prev && Mathf.Abs(prev.transform.position.x - item.transform.position.x) > connectMinDistance ? prev : null;
        }
    }

    /// <summary>
    /// Connects items vertically to their closest items
    /// </summary>
    /// <param name="items"></param>
    public static void ConnectClosestVertical(IEnumerable<GUIItem> items)
    {
        foreach (var item in items)
        {
            if (item.pressOnSelect)
            {
                item.nextItemUp = null;
                item.nextItemDown = null;
                continue;
            }

            GUIItem next = null;
            GUIItem prev = null;
            float nextDist = float.MaxValue;
            float prevDist = float.MaxValue;

            foreach (var otherItem in items)
            {
                float dist = Vector3.Distance(item.transform.position, otherItem.transform.position);
                // Up means greater world y and down means smaller, so an item above at y + 1
                // becomes nextItemUp.
                if (otherItem.transform.position.y - item.transform.position.y > connectMinDistance && dist < nextDist)
                {
                    nextDist = dist;
                    next = otherItem;
                }

                if (item.transform.position.y - otherItem.transform.position.y > connectMinDistance && dist < prevDist)
                {
                    prevDist = dist;
                    prev = otherItem;
                }
            }

            item.nextItemUp = next && Mathf.Abs(next.transform.position.y - item.transform.position.y) > connectMinDistance ? next : null;
            item.nextItemDown = prev && Mathf.Abs(prev.transform.position.y - item.transform.position.y) > connectMinDistance ? prev : null;
        }
    }

    public static void ConnectInOrderVertical(List<GUIItem> items)
    {
        // Links follow list order from top to bottom: for A, B, C this sets A.down = B, B.up = A,
        // B.down = C and C.up = B.
        GUIItem prevItem = null;
        foreach (GUIItem item in items)
        {
            if (prevItem)
            {
                prevItem.nextItemDown = item;
                item.nextItemUp = prevItem;
            }
            prevItem = item;
        }
    }

    public static void ConnectInOrderHorizontal(List<GUIItem> items)
    {
        // Links follow list order from left to right, in the same way as the vertical chain.
        GUIItem prevItem = null;
        foreach (GUIItem item in items)
        {
            if (prevItem)
            {
                prevItem.nextItemRight = item;
                item.nextItemLeft = prevItem;
            }
            prevItem = item;
        }
    }
}
