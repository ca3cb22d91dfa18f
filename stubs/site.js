// Stand-in for the website host, the app server's mail service and the jQuery UI CDN; writes each mail posted
// into the outbox as a JSON file. node stubs/site.js PORT OUTBOX (port 0: a free one, printed)
const http = require('http'), fs = require('fs'), path = require('path');
const root = path.join(__dirname, '..'), outbox = path.resolve(process.argv[3]);
const routes = { '/ajax/libs/jqueryui/1/': 'node_modules/jquery-ui-dist/', '/node_modules/': 'node_modules/', '/': 'www/' };
const types = { '.html': 'text/html', '.js': 'text/javascript', '.css': 'text/css', '.png': 'image/png' };
fs.mkdirSync(outbox, { recursive: true });

const server = http.createServer((req, res) => {
  const url = decodeURIComponent(req.url.split('?')[0]);
  if (url === '/sytenex/base/App/SendMail') {
    let body = '';
    req.on('data', chunk => body += chunk);
    return req.on('end', () => {
      const form = new URLSearchParams(body), mail = {};
      for (const key of ['to', 'from', 'cc', 'subject', 'content']) mail[key] = form.get(key);
      fs.writeFileSync(path.join(outbox, `${Date.now()}.json`), JSON.stringify(mail, null, 1));
      res.end('{"success":true}');
    });
  }
  if (url.startsWith('/sytenex/base/images/'))
    return res.end(Buffer.from('R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7', 'base64'));
  const prefix = Object.keys(routes).find(p => url.startsWith(p));
  const file = path.join(root, routes[prefix], url.slice(prefix.length) || 'index.html');
  fs.readFile(file, (err, data) => err ? res.writeHead(404).end()
    : res.writeHead(200, { 'Content-Type': types[path.extname(file)] || '' }).end(data));
}).listen(+process.argv[2], '127.0.0.1', () => console.log(`site on http://127.0.0.1:${server.address().port}/ mailing to ${outbox}`));
