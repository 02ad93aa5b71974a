// Attachments of the send-fax page: keeps the chosen files in the order they were added.
var fUpload = (function ()
{
    var input = document.getElementById('attachment');
    var list = document.getElementById('attachments');
    var files = [];

    function render()
    {
        list.innerHTML = '';
        files.forEach(function (file, i)
        {
            var item = document.createElement('li');
            item.textContent = file.name + ' ';
            var remove = document.createElement('button');
            remove.type = 'button';
            remove.textContent = 'x';
            remove.onclick = function () { files.splice(i, 1); render(); };
            item.appendChild(remove);
            list.appendChild(item);
        });
    }

    if (input)
    {
        input.onchange = function ()
        {
            for (var i = 0; i < input.files.length; i++)
            {
                files.push(input.files[i]);
            }
            input.value = '';
            render();
        };
    }

    return {
        // Adds each file to the form data under its own name and returns the names in their order.
        append: function (data)
        {
            return files.map(function (file, i)
            {
                data.append('file' + i, file, file.name);
                return 'file' + i;
            });
        }
    };
})();
