/*
 * A node of a tree, holding its value.
 */
namespace CrossPlatform.Collection
{
    public class TreeNode<T>
    {
        public T Value { get; set; }
    }
}
