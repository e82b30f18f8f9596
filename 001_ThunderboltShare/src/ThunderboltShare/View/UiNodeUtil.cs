/*
 * Builds UiNodeToCoreNode trees that mirror a CoreUiNode tree, dropping the root itself and
 * returning its children as top-level nodes.
 */
namespace ThunderboltShare.View;

internal class UiNodeUtil
{
    public static List<IUiNode> ConvertToUiNodes(CoreUiNode? rootNode)
    {
        List<IUiNode> result = [];
        if (rootNode != null)
        {
            foreach (var osName in rootNode.Children)
            {
                // Top-level nodes get a null Parent, so upward notifications stop at them.
                var osNode = ConvertToUiNode(osName, null);

                // Add OS node (with all docs inside) to UI
                result.Add(osNode);
            }
        }
        return result;
    }

    private static UiNodeToCoreNode ConvertToUiNode(CoreUiNode node, UiNodeToCoreNode? parent)
    {
        var result = new UiNodeToCoreNode();
        result.Parent = parent;
        result.CoreUiNode = node;

        foreach (var childItem in node.Children)
        {
            // Each child is built depth first, with this wrapper as its Parent, before being added
            // to Children.
            var childAsNode = ConvertToUiNode(childItem, result);
            result.Children.Add(childAsNode);
        }

        return result;
    }
}
